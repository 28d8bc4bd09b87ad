using UnityEngine;

/// <summary>
/// Carried by every pooled object, telling PoolCtrl which kind it is.
/// </summary>
public class PoolEntityCtrl : MonoBehaviour
{
    public EntityType type;
}

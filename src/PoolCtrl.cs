using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out active objects by type, reusing released ones before copying the type's prefab.
/// </summary>
public class PoolCtrl : MonoBehaviour
{
    public static PoolCtrl Instance { get; private set; }

    public GameObject blockPrefab;

    public GameObject blockPlaceholderPrefab;

    public GameObject digitPrefab;

    public GameObject pointPrefab;

    private Dictionary<EntityType, Stack<GameObject>> releasedObjs = new Dictionary<EntityType, Stack<GameObject>>();

    void Awake() {
        Instance = this;
    }

    public GameObject GetObject(EntityType type) {
        Stack<GameObject> objs;
        var obj = releasedObjs.TryGetValue(type, out objs) && objs.Count > 0 ? objs.Pop() : Instantiate(GetPrefab(type));
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// The object keeps its parent; it is kept under the type its PoolEntityCtrl tells.
    /// </summary>
    public void ReleaseObject(GameObject obj) {
        obj.SetActive(false);
        var type = obj.GetComponent<PoolEntityCtrl>().type;
        if (!releasedObjs.ContainsKey(type)) {
            releasedObjs[type] = new Stack<GameObject>();
        }
        releasedObjs[type].Push(obj);
    }

    private GameObject GetPrefab(EntityType type) {
        switch (type) {
            case EntityType.Block:
                return blockPrefab;
            case EntityType.BlockPlaceholder:
                return blockPlaceholderPrefab;
            case EntityType.Digit:
                return digitPrefab;
            default:
                return pointPrefab;
        }
    }
}

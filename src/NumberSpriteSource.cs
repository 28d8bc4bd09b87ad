/*
 * Asset holding an ordered sprite array; Get returns the sprite at an index, so an out-of-range
 * index throws.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Source", menuName = "Source/NumberSpriteSource", order = 1)]
public class NumberSpriteSource : ScriptableObject
{
    public Sprite[] sprites;

    public int Count
    {
        get
        {
            return sprites.Length;
        }
    }

    public Sprite Get(int value)
    {
        return sprites[value];
    }
}

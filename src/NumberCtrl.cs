/*
 * Draws a string of digits as pooled sprite objects parented under this transform. SetValue reuses
 * the current digits, trims the surplus from the end or takes new ones from the pool, and then
 * sets each sprite, scale and position. The sorting-layer methods need SetValue to have run first,
 * because digits is null until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class NumberCtrl : MonoBehaviour
{
    public NumberSpriteSource source;
    public float y;
    public float offsetX;
    private List<GameObject> digits;

    private void RemoveDigit(GameObject digitObj)
    {
        // The digit is unparented before going back to the pool, so it does not stay under this
        // block.
        digitObj.transform.SetParent(null);
        PoolCtrl.Instance.ReleaseObject(digitObj);
        digits.Remove(digitObj);
    }

    public void SetValue(string str)
    {
        if (digits == null)
        {
            digits = new List<GameObject>();
        }
        // Longer strings use smaller digits: 0.5 up to 4 characters, 0.4 for 5, and 0.3 for 6 or
        // more.
        float scaleValue = 0.5f;
        if (str.Length > 4)
        {
            scaleValue = 0.4f;
        }
        if (str.Length > 5)
        {
            scaleValue = 0.3f;
        }
        while (digits.Count != str.Length)
        {
            if (digits.Count > str.Length)
            {
                RemoveDigit(digits[digits.Count - 1]);
            }
            else
            {
                GameObject digitObj = PoolCtrl.Instance.GetObject(EntityType.Digit);
                digits.Add(digitObj);
                digitObj.transform.SetParent(transform, false);
            }
        }
        for (int i = 0; i < digits.Count; i++)
        {
            // '+' maps to sprite index 10 and '0'–'9' to their own index. Any other character
            // makes int.Parse throw.
            int value = str[i] == '+' ? 10 : (int.Parse(str[i].ToString()));
            digits[i].GetComponent<SpriteRenderer>().sprite = source.Get(value);
            digits[i].transform.localScale = new Vector3(scaleValue, scaleValue, 1);
            // Digits are centred on offsetX: for "128" at scale 0.5, the x positions are offsetX −
            // 0.5, offsetX and offsetX + 0.5.
            digits[i].transform.localPosition = new Vector3((offsetX - digits.Count * scaleValue / 2f + scaleValue / 2f + i * scaleValue), y, 0);
        }
    }

    public void ClearValue()
    {
        while (digits != null && digits.Count > 0)
        {
            RemoveDigit(digits[digits.Count - 1]);
        }
    }

    public void SetSortingLayerBeforeShooting()
    {
        foreach (GameObject item in digits)
        {
            item.GetComponent<SpriteRenderer>().sortingLayerName = "BulletBlockDigit";
        }
    }

    public void SetSortingLayerAfterShooting()
    {
        foreach (GameObject item in digits)
        {
            item.GetComponent<SpriteRenderer>().sortingLayerName = "BlockDigit";
        }
    }

}

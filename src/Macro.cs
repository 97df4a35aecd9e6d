/*
 * Static helpers for the program. They parse decimal text written with either a comma or a dot,
 * take the smallest absolute axis of a vector, switch materials to an alpha-blended fading setup
 * and set their alpha, and wrap angles into the range -180 to 180.
 */
using TMPro;
using System;
using UnityEngine;
using System.Linq;

public class Macro : MonoBehaviour
{
    /// <summary>
    /// Both ',' and '.' are replaced with the current culture's separator before conversion, so in
    /// a comma culture "0.25" parses as 0.25; text that still does not convert throws.
    /// </summary>
    public static float StoF(string value)
    {
        var ci = System.Globalization.CultureInfo.CurrentCulture;
        var nfi = ci.NumberFormat;

        return System.Convert.ToSingle(value.Replace(',', nfi.CurrencyDecimalSeparator[0]).Replace('.', nfi.CurrencyDecimalSeparator[0]), ci);
    }

    public static string NormalizeFraction(string value)
    {
        System.Globalization.NumberFormatInfo nfi = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
        value = value.Replace(',', nfi.CurrencyDecimalSeparator[0]);
        value = value.Replace('.', nfi.CurrencyDecimalSeparator[0]);
        return value;
    }

    /// <summary>
    /// Compares absolute values, so (-3, 2, 5) gives 2.
    /// </summary>
    public static float SmallestAxis(Vector3 v)
    {
        var smallest = Mathf.Abs(v.x);
        if (Mathf.Abs(v.y) < smallest)
        {
            smallest = Mathf.Abs(v.y);
        }

        if (Mathf.Abs(v.z) < smallest)
        {
            smallest = Mathf.Abs(v.z);
        }

        return smallest;
    }

    public static void ChangeMaterialsModeToFadeMode(Material[] mats)
    {
        foreach (Material item in mats)
        {
            item.SetFloat("_Mode", 2);
            item.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            item.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            item.DisableKeyword("_ALPHATEST_ON");
            item.EnableKeyword("_ALPHABLEND_ON");
            item.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // 3000 is the Transparent render queue, so these materials draw after opaque geometry.
            item.renderQueue = 3000;
        }
    }

    public static void SetMaterialAlpha(Material[] mats, float value)
    {
        foreach (Material item in mats)
        {
            item.color = new Color(item.color.r, item.color.g, item.color.b, value);
        }
    }

    /// <summary>
    /// Each component is wrapped separately by whole turns; 540 becomes 180 and -190 becomes 170.
    /// </summary>
    public static Vector3 ClampAngle(Vector3 value)
    {
        var x = value.x;
        var y = value.y;
        var z = value.z;

        while(x > 180)
        {
            x -= 360f;
        }

        while (y > 180)
        {
            y -= 360f;
        }

        while (z > 180)
        {
            z -= 360f;
        }

        while (x < -180)
        {
            x += 360f;
        }

        while (y < -180)
        {
            y += 360f;
        }

        while (z < -180)
        {
            z += 360f;
        }

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Wraps first, then clamps: with min -30 and max 30, 350 wraps to -10 and stays there, while
    /// 200 wraps to -160 and clamps to -30.
    /// </summary>
    public static float MinMaxClamp(float value, float min, float max)
    {
        value = ClampAngle(value);
        value = Mathf.Min(max, Mathf.Max(min, value));
        return value;
    }

    public static float ClampAngle(float value)
    {
        while (value > 180f)
        {
            value -= 360f;
        }

        while (value < -180f)
        {
            value += 360f;
        }

        return value;
    }
}

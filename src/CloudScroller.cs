using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the cloud layer: while SpeedUp, the horizontal "_MainTex" offset of this object's Image
/// material moves by CloudSuperSpeed each frame, growing after Left() and shrinking after Right().
/// </summary>
public class CloudScroller : MonoBehaviour
{
    public bool SpeedUp;
    public float CloudSuperSpeed = 0.001f;
    private float direction = 1f;

    public void Left()
    {
        direction = 1f;
    }

    public void Right()
    {
        direction = -1f;
    }

    void Update()
    {
        if (SpeedUp)
        {
            var material = GetComponent<Image>().material;
            var offset = material.GetTextureOffset("_MainTex");
            material.SetTextureOffset("_MainTex", new Vector2(offset.x + direction * CloudSuperSpeed, offset.y));
        }
    }
}

/*
 * Pans an earth map drawn through Image materials in two ways: a button click animates it to a
 * preset point's texture offset through the MoveEarth coroutine, and Move eases it each frame
 * toward an angle pair. Update keeps the cloud material's _daycycle, the CloudScroller and the
 * particle RectTransforms held by the TCP_Server singleton in step with the earth texture offset.
 * lastOffset is shared: the coroutine starts from it and Update compares against it. Start reads a
 * base offset from EarthOffset.txt and records the particle start positions that Update relies on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveEarthController : MonoBehaviour
{
    [System.Serializable]
    public class PointData
    {
        public string ID;
        public RectTransform TargetObj;
        [HideInInspector]
        public float distance;
        public GameObject OnImage;
        public float offsetMultiplier;
        public float newOffset = 0.155f;
    }

    [System.Serializable]
    public class OffsetsData
    {
        public string name;
        public float offset;
    }

    [Header("Materials To Move")]
    public GameObject Earth;
    public GameObject Grid;
    public GameObject Cloud;

    [Header("Objs")]
    public float MoveSpeed;
    public float startMoveSpeed;
    public float CloudSpeed;
    public RectTransform CenterObj;
    public PointData[] points;
    public RectTransform mapParentRect;
    public GameObject scaleObj;
    public AnimationCurve scaleAnim;

    /// <summary>
    /// Read through the TCP_Server singleton on every access, so that singleton must exist before
    /// Start runs here.
    /// </summary>
    private RectTransform[] Particles => SingletonBase<TCP_Server>.Instance.Particles;

    [Header("Fade")]
    public RawImage fadedImage;
    public Image fadeBG;
    public GameObject backButton;

    [Header("Offsets")]
    public float earthOffset;
    private float lastOffset = 0f;
    private bool IsMoving = false;
    private Vector2 lastMoveVec = Vector2.zero;
    private float lastMovePos;
    [SerializeField]
    private bool shouldMove = false;
    #region fadetoheaserdata
    private Vector3 startPos;
    private Vector3 startScale;
    #endregion
    private IEnumerator Start()
    {
        startPos = mapParentRect.position;
        startScale = scaleObj.transform.localScale;
        WWW data = new WWW(Application.streamingAssetsPath + "/EarthOffset.txt");
        yield return data;

        try
        {
            // On a read error the inspector value of earthOffset is kept; text that cannot be
            // parsed is logged and also leaves it unchanged.
            if (string.IsNullOrEmpty(data.error))
            {
                earthOffset = Macro.StoF(data.text);
            }
        }
        catch (System.Exception)
        {
            Debug.LogError(data.text + "Parse error");
        }

        Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample0", new Vector2(earthOffset, 0));
        Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample1", new Vector2(earthOffset, 0));

        // Start positions are stored per particle index, and Update adds the scroll to them rather
        // than to the current positions, so repeated moves do not accumulate.
        startX = new float[Particles.Length];
        for (int i = 0; i < Particles.Length; i++)
        {
            startX[i] = Particles[i].anchoredPosition.x;
        }

        startY = new float[Particles.Length];
        for (int i = 0; i < Particles.Length; i++)
        {
            startY[i] = Particles[i].anchoredPosition.y;
        }
    }

    /// <summary>
    /// Ignored while a MoveEarth run is in progress, so clicks cannot start overlapping animations.
    /// </summary>
    public void OnClick(int index)
    {
        if (!IsMoving)
        {
            RefreshButtonImage(index);
            StartCoroutine(MoveEarth(index));
        }
    }

    /// <summary>
    /// Only stores the target angle, which OldUpdate reads; the Vector2 overload feeds Update.
    /// </summary>
    public void Move(float newEuler)
    {
        lastMovePos = newEuler;
        shouldMove = true;
    }

    public void Move(Vector2 newEuler)
    {
        lastMoveVec = newEuler;
        shouldMove = true;
    }

    public void Close()
    {
        foreach (var item in Particles)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Single-axis form of Update: it steers from lastMovePos alone and sets each particle's world
    /// x instead of its anchored position.
    /// </summary>
    private void OldUpdate()
    {
        if (shouldMove)
        {
            var offset = (lastMovePos / 360f) + earthOffset;
            offset *= -1;

            var lastDaycycle = Cloud.GetComponent<Image>().material.GetFloat("_daycycle");

            var offsetDif = Mathf.Abs(offset - lastDaycycle);
            bool shouldSkip = offsetDif > .5f;

            var tmpOffset = offset;
            offset = Mathf.Lerp(offset, lastDaycycle, 0.9f);
            if (shouldSkip)
            {
                offset = tmpOffset;
            }

            Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample0", new Vector2(offset, 0));
            Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample1", new Vector2(offset, 0));
            Cloud.GetComponent<Image>().material.SetFloat("_daycycle", offset);

            Cloud.GetComponent<CloudScroller>().SpeedUp = true;
            Cloud.GetComponent<CloudScroller>().CloudSuperSpeed = Mathf.Abs(offset) * 0.0005f;

            if (offset > lastOffset)
            {
                Cloud.GetComponent<CloudScroller>().Left();
            }
            else
            {
                Cloud.GetComponent<CloudScroller>().Right();
            }
            lastOffset = offset;


            for (int i = 0; i < Particles.Length; i++)
            {
                if (Particles[i] != null)
                {
                    var currOffset = offset;
                    if (currOffset < offsets[i].offset)
                    {
                        currOffset++;
                    }

                    Particles[i].position = new Vector3(startX[i] + (-currOffset * Screen.width), Particles[i].position.y, Particles[i].position.z);
                }
            }

            if (System.Math.Abs(offset - lastDaycycle) < 0.00001f)
            {
                shouldMove = false;
            }
        }
    }

    public float[] startX;
    public float[] startY;
    public OffsetsData[] offsets;

    /// <summary>
    /// Converts the angle pair to texture offsets, with y as the horizontal angle and x as the
    /// vertical one, and eases toward them each frame until the movement settles.
    /// </summary>
    private void Update()
    {
        if (shouldMove)
        {
            // One 360-degree turn is one full texture width; with y = 90 and earthOffset 0.1, the
            // target is -(0.25 + 0.1) = -0.35.
            var offset = (lastMoveVec.y / 360f) + earthOffset;
            var yOffset = lastMoveVec.x / 360f;
            offset *= -1;

            var lastDaycycle = Cloud.GetComponent<Image>().material.GetFloat("_daycycle");

            var offsetDif = Mathf.Abs(offset - lastDaycycle);
            bool shouldSkip = offsetDif > .5f;

            var tmpOffset = offset;
            // A Lerp with t 0.9 keeps 90 percent of the current value, so each frame moves a tenth
            // of the way: from 0 toward -0.35, the first step gives -0.035.
            offset = Mathf.Lerp(offset, lastDaycycle, 0.9f);

            var tmpYOffset = Earth.GetComponent<Image>().material.GetTextureOffset("_TextureSample0");
            yOffset = Mathf.Lerp(yOffset, tmpYOffset.y, 0.9f);

            // Gaps larger than half a texture width are applied at once instead of eased.
            if (shouldSkip)
            {
                offset = tmpOffset;
            }

            Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample0", new Vector2(offset, yOffset));
            Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample1", new Vector2(offset, yOffset));
            Cloud.GetComponent<Image>().material.SetFloat("_daycycle", offset);

            Cloud.GetComponent<CloudScroller>().SpeedUp = true;
            // Cloud speed grows with the size of the offset, and the direction depends on whether
            // the offset rose or fell since the last frame.
            Cloud.GetComponent<CloudScroller>().CloudSuperSpeed = Mathf.Abs(offset) * 0.0005f;

            if (offset > lastOffset)
            {
                Cloud.GetComponent<CloudScroller>().Left();
            }
            else
            {
                Cloud.GetComponent<CloudScroller>().Right();
            }
            lastOffset = offset;


            for (int i = 0; i < Particles.Length; i++)
            {
                if (Particles[i] != null)
                {
                    var currOffset = offset;
                    // An offset below this particle's threshold is shifted by one full wrap; with
                    // offset -0.35 and threshold -0.2, currOffset becomes 0.65 and the particle
                    // sits 0.65 screen widths left of its start.
                    if (currOffset < offsets[i].offset)
                    {
                        currOffset++;
                    }

                    // One texture unit equals one screen width horizontally and one screen height
                    // vertically; startX, startY and offsets need an entry for every particle
                    // index.
                    Particles[i].anchoredPosition = new Vector2(startX[i] + (-currOffset * Screen.width), startY[i] + (yOffset * -Screen.height));
                }
            }

            // Each step is a tenth of the remaining gap, so this stops once the gap falls below
            // about 0.0001.
            if (System.Math.Abs(offset - lastDaycycle) < 0.00001f)
            {
                shouldMove = false;
            }
        }
    }

    public void StopClouds()
    {
        Cloud.GetComponent<CloudScroller>().SpeedUp = false;
    }

    /// <summary>
    /// Slides the earth texture from lastOffset to the point's newOffset over a time set by
    /// MoveSpeed. Meanwhile the clicked point's marker slides to CenterObj's x and the other
    /// markers keep their spacing to it.
    /// </summary>
    IEnumerator MoveEarth(int index)
    {
        IsMoving = true;
        float newOffset = points[index].newOffset;

        float time = 0f;
        // Only the x components differ, so the duration is |newOffset - lastOffset| / MoveSpeed;
        // going from 0 to 0.155 at speed 0.1 takes 1.55 seconds.
        float duration = GetDuration(MoveSpeed, new Vector2(lastOffset, 0), new Vector2(newOffset, 0));
        // This local startPos is the marker's own position and hides the field of the same name
        // that Back uses.
        Vector2 startPos = points[index].TargetObj.position;
        Vector2 endPos = new Vector2(CenterObj.position.x, startPos.y);

        Cloud.GetComponent<CloudScroller>().SpeedUp = true;
        if (newOffset > lastOffset)
        {
            Cloud.GetComponent<CloudScroller>().Left();

        }
        else
        {
            Cloud.GetComponent<CloudScroller>().Right();
        }

        for (int i = 0; i < points.Length; i++)
        {
            if (i != index)
            {
                points[i].distance = points[i].TargetObj.position.x - points[index].TargetObj.position.x;
            }
        }

        // The last pass can push time past duration; Lerp clamps t to 1, so every interpolated
        // value ends exactly at its target.
        while (time <= duration)
        {
            time += Time.deltaTime;
            Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample0", new Vector2(Mathf.Lerp(lastOffset, newOffset, time / duration), 0));
            Earth.GetComponent<Image>().material.SetTextureOffset("_TextureSample1", new Vector2(Mathf.Lerp(lastOffset, newOffset, time / duration), 0));
            Grid.GetComponent<Image>().material.SetTextureOffset("_MainTex", new Vector2(Mathf.Lerp(lastOffset * 13.5f, newOffset * 13.5f, time / duration), 0));
            points[index].TargetObj.position = Vector2.Lerp(startPos, endPos, time / duration);

            for (int i = 0; i < points.Length; i++)
            {
                if (i != index)
                {
                    points[i].TargetObj.position = new Vector3(points[index].TargetObj.position.x + points[i].distance, points[i].TargetObj.position.y, points[i].TargetObj.position.z);
                }
            }
            yield return null;
        }
        Cloud.GetComponent<CloudScroller>().SpeedUp = false;

        lastOffset = newOffset;

        IsMoving = false;
    }

    float GetDuration(float speed, Vector2 lastOffset, Vector2 newOffset)
    {
        return Vector2.Distance(lastOffset, newOffset) / speed;
    }

    /// <summary>
    /// Shows only the clicked point's highlight; an index outside the array hides them all.
    /// </summary>
    public void RefreshButtonImage(int index)
    {
        for (int i = 0; i < points.Length; i++)
        {
            points[i].OnImage.SetActive(index == i);
        }
    }

    /// <summary>
    /// Clears the fade graphics and hides the back button, then restores the map position and scale
    /// recorded in Start.
    /// </summary>
    public void Back()
    {
        fadedImage.color = Color.clear;
        fadeBG.color = Color.clear;
        backButton.SetActive(false);

        mapParentRect.localScale = Vector3.one;
        mapParentRect.position = startPos;
        scaleObj.transform.localScale = startScale;

    }
}

/*
 * MoveEarthController is tested on a 1000 × 500 screen with two markers held by the TCP_Server,
 * three layers that each have their own material, a map rect and a scale object. Each test runs
 * two frames so Start can run, then calls the controller and checks the layers' texture offsets,
 * the markers' anchored positions and the CloudScroller's state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MoveEarthTests : SceneTest
{
    readonly MoveEarthController controller;
    readonly RectTransform[] markers;

    public MoveEarthTests()
    {
        // A fresh folder per test keeps an EarthOffset.txt written by one case out of the others.
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
        Screen.width = 1000;
        Screen.height = 500;
        markers = new[] { Rect(100, 10), Rect(200, 20) };
        new GameObject("Server").AddComponent<TCP_Server>().Particles = markers;
        controller = new GameObject("Controller").AddComponent<MoveEarthController>();
        controller.Earth = Layer();
        controller.Grid = Layer();
        controller.Cloud = Layer();
        controller.Cloud.AddComponent<CloudScroller>();
        // Marker 0 gets the threshold -0.5 and marker 1 gets -1, which the wrap test depends on.
        controller.offsets = new[] { -0.5f, -1f }.Select(o => new MoveEarthController.OffsetsData { offset = o }).ToArray();
        controller.mapParentRect = Rect(0, 0);
        controller.scaleObj = new GameObject("Scale");
    }

    static RectTransform Rect(float x, float y)
    {
        var rect = new GameObject("Rect").AddComponent<RectTransform>();
        rect.position = rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    static GameObject Layer()
    {
        var layer = new GameObject("Layer");
        layer.AddComponent<Image>().material = new Material();
        return layer;
    }

    /// <summary>
    /// The stub material returns (0, 0) for an offset that was never set.
    /// </summary>
    Vector2 Offset(GameObject layer, string name) => layer.GetComponent<Image>().material.GetTextureOffset(name);
    Vector2 Earth => Offset(controller.Earth, "_TextureSample0");
    CloudScroller Clouds => controller.Cloud.GetComponent<CloudScroller>();

    /// <summary>
    /// Both "0,3" and "0.3" give 0.3. An unreadable or missing file leaves the earthOffset of 0.1
    /// set below.
    /// </summary>
    [Theory]
    [InlineData("0,3", 0.3f)]
    [InlineData("0.3", 0.3f)]
    [InlineData("soon", 0.1f)]
    [InlineData(null, 0.1f)]
    public void StartPutsTheFilesOffsetOnTheEarthAndRecordsTheMarkers(string file, float expected)
    {
        if (file != null)
        {
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "EarthOffset.txt"), file);
        }
        controller.earthOffset = 0.1f;

        Frames(2);

        Assert.Equal(new Vector2(expected, 0), Earth);
        Assert.Equal(new Vector2(expected, 0), Offset(controller.Earth, "_TextureSample1"));
        Assert.Equal(new[] { 100f, 200f }, controller.startX);
        Assert.Equal(new[] { 10f, 20f }, controller.startY);
    }

    [Fact]
    public void ClickScrollsToThePointOnceAndSlidesItsMarkerToTheCenter()
    {
        controller.MoveSpeed = 0.1f;
        controller.CenterObj = Rect(500, 0);
        controller.points = new[] { (100f, 0.1f), (300f, 0.2f) }.Select(p => new MoveEarthController.PointData
        {
            TargetObj = Rect(p.Item1, 7), OnImage = new GameObject("On"), newOffset = p.Item2
        }).ToArray();
        Frames(2);

        controller.OnClick(1);
        // This second click comes while the first is still moving, and the assertions below show
        // it has no effect.
        controller.OnClick(0);
        Frames(2);

        Assert.Equal(new[] { false, true }, controller.points.Select(p => p.OnImage.activeSelf));
        Assert.True(Clouds.SpeedUp);
        Assert.True(Offset(controller.Cloud, "_MainTex").x > 0);

        Frames(4);
        var clouds = Offset(controller.Cloud, "_MainTex");
        Frames(1);

        // The earth settles on point 1's newOffset of 0.2. The grid moves 13.5 times as far: 0.2 ×
        // 13.5 = 2.7.
        Assert.Equal(new Vector2(0.2f, 0), Earth);
        Assert.Equal(new Vector2(0.2f, 0), Offset(controller.Earth, "_TextureSample1"));
        Assert.Equal(new Vector2(0.2f * 13.5f, 0), Offset(controller.Grid, "_MainTex"));
        // Point 1 slides from x 300 to the centre's 500. Point 0 moves by the same 200, from 100
        // to 300.
        Assert.Equal(new Vector3(500, 7, 0), controller.points[1].TargetObj.position);
        Assert.Equal(new Vector3(300, 7, 0), controller.points[0].TargetObj.position);
        Assert.False(Clouds.SpeedUp);
        Assert.Equal(clouds, Offset(controller.Cloud, "_MainTex"));
    }

    [Fact]
    public void MoveEasesTheEarthAndMarkersTowardTheAnglesThenStops()
    {
        controller.earthOffset = 0.1f;
        Frames(2);

        controller.Move(new Vector2(36, 90));
        Frames(1);

        // After one frame the earth covers a tenth of the final (-0.35, 0.1). Marker 0 moves by
        // that change scaled to the screen: 100 + 0.035 × 1000 = 135 and 10 − 0.01 × 500 = 5.
        Assert.Equal(-0.035, Earth.x, 4);
        Assert.Equal(0.01, Earth.y, 4);
        Assert.Equal(-0.035, controller.Cloud.GetComponent<Image>().material.GetFloat("_daycycle"), 4);
        Assert.Equal(0.035 * 0.0005, Clouds.CloudSuperSpeed, 8);
        Assert.Equal(135, markers[0].anchoredPosition.x, 2);
        Assert.Equal(5, markers[0].anchoredPosition.y, 2);

        Frames(200);
        var earth = Earth;
        // Changing earthOffset after the earth has settled must leave the earth's offset
        // unchanged.
        controller.earthOffset = 0.2f;
        Frames(1);

        Assert.Equal(-0.35, earth.x, 3);
        Assert.Equal(0.1, earth.y, 3);
        Assert.Equal(earth, Earth);
        Assert.True(Clouds.SpeedUp);
        Assert.True(Offset(controller.Cloud, "_MainTex").x < 0);
    }

    [Fact]
    public void MoveTakesAGapOverHalfAWidthAtOnceAndWrapsMarkersBelowTheirThreshold()
    {
        Frames(2);

        controller.Move(new Vector2(0, 270));
        Frames(1);

        // A jump of 0.75, more than half a width, is taken in one frame with no easing. Marker 0
        // ends 0.25 of the width left of its start and marker 1 ends 0.75 to the right.
        Assert.Equal(-0.75f, Earth.x);
        Assert.Equal(100 - 0.25f * 1000, markers[0].anchoredPosition.x, 2);
        Assert.Equal(200 + 0.75f * 1000, markers[1].anchoredPosition.x, 2);
    }

    [Fact]
    public void CloseHidesTheMarkersAndStopCloudsRestsTheClouds()
    {
        Frames(2);
        Clouds.SpeedUp = true;

        controller.Close();
        controller.StopClouds();
        Frames(1);

        Assert.All(markers, m => Assert.False(m.gameObject.activeSelf));
        Assert.Equal(Vector2.zero, Offset(controller.Cloud, "_MainTex"));
    }

    [Fact]
    public void BackClearsTheFadeAndReturnsTheMapAndScaleToWhereTheyBegan()
    {
        controller.fadedImage = new GameObject("Fade").AddComponent<RawImage>();
        controller.fadeBG = new GameObject("FadeBG").AddComponent<Image>();
        controller.backButton = new GameObject("Back");
        controller.mapParentRect.position = new Vector3(5, 6, 0);
        controller.scaleObj.transform.localScale = new Vector3(2, 2, 1);
        // The first two frames record the map's position (5, 6, 0) and the scale (2, 2, 1). Back
        // must restore both after they are changed, and reset the map's localScale to one.
        Frames(2);
        controller.mapParentRect.position = new Vector3(50, 60, 0);
        controller.mapParentRect.localScale = new Vector3(3, 3, 3);
        controller.scaleObj.transform.localScale = new Vector3(4, 4, 1);

        controller.Back();

        Assert.Equal(Color.clear, controller.fadedImage.color);
        Assert.Equal(Color.clear, controller.fadeBG.color);
        Assert.False(controller.backButton.activeSelf);
        Assert.Equal(new Vector3(5, 6, 0), controller.mapParentRect.position);
        Assert.Equal(Vector3.one, controller.mapParentRect.localScale);
        Assert.Equal(new Vector3(2, 2, 1), controller.scaleObj.transform.localScale);
    }
}

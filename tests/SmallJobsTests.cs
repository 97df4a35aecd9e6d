/*
 * Exercises small scene components and the Macro helpers against the test player loop, each test
 * starting from the empty scene that SceneTest sets up. Components are built directly on new
 * GameObjects, driven by direct calls or by Frames, and then checked through their visible state.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SmallJobsTests : SceneTest
{
    [Fact]
    public void ModellSwitcherShowsOnlyTheChosenModel()
    {
        var switcher = new GameObject("Models").AddComponent<ModellSwitcher>();
        switcher.modells = new[] { new GameObject("A"), new GameObject("B"), new GameObject("C") };

        switcher.SetIndex(1);
        Assert.Equal(new[] { false, true, false }, switcher.modells.Select(m => m.activeSelf));

        // Index 3 is past the last of the three models, so every model ends up hidden.
        switcher.SetIndex(3);
        Assert.All(switcher.modells, m => Assert.False(m.activeSelf));
    }

    [Fact]
    public void PopupRunsTheReachedStatesEventAndClosesWithOut()
    {
        var popup = new GameObject("Popup");
        var animator = popup.AddComponent<Animator>();
        var controller = popup.AddComponent<PopupController>();
        string reached = null;
        controller.data = new[] { "In", "Out" }.Select(state =>
        {
            var data = new PopupController.AnimData { AnimState = state, OnStateReached = new UnityEvent() };
            data.OnStateReached.AddListener(() => reached = state);
            return data;
        }).ToArray();

        // Only the entry whose AnimState matches the reached state fires its event, so reached
        // ends as "Out" and "In" never runs.
        controller.StateReached("Out");
        controller.ClosePopup();

        Assert.Equal("Out", reached);
        Assert.Equal(new[] { "Out" }, animator.triggers);
    }

    [Fact]
    public void RotatorTurnsByDirTimesSpeedEachFrame()
    {
        var rotator = new GameObject("Rotator").AddComponent<Simple_rotate>();
        rotator.dir = new Vector3(0, 1, 0);

        // Three frames of half a second each end with the transform at 15 degrees about Y.
        Frames(3, 0.5f);

        Assert.Equal(new Vector3(0, 15, 0), rotator.transform.eulerAngles);
    }

    class Counted : SingletonBase<Counted>
    {
        public int awakes;
        protected override void OnAwake() => awakes++;
    }

    [Fact]
    public void SingletonKeepsTheFirstAndDestroysALaterOne()
    {
        // SceneTest resets only the TCP singletons, so this test clears Counted's instance itself.
        Counted.Instance = null;
        var first = new GameObject("First").AddComponent<Counted>();
        var later = new GameObject("Later").AddComponent<Counted>();

        // Both components run OnAwake once, and after a frame only the later GameObject is gone,
        // while the first keeps Instance.
        Frames(1);

        Assert.Same(first, Counted.Instance);
        Assert.Equal(1, first.awakes);
        Assert.Equal(1, later.awakes);
        Assert.NotNull(GameObject.Find("First"));
        Assert.Null(GameObject.Find("Later"));
    }

    [Theory]
    [InlineData("de-DE", ",")]
    [InlineData("en-US", ".")]
    public void MacroReadsCommaAndDotUnderEitherCulture(string culture, string separator)
    {
        var previous = CultureInfo.CurrentCulture;
        // CurrentCulture is global state here, so the finally block restores it for the tests that
        // follow.
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            Assert.Equal(0.25f, Macro.StoF("0,25"));
            Assert.Equal(0.25f, Macro.StoF("0.25"));
            Assert.Equal("0" + separator + "25", Macro.NormalizeFraction("0.25"));
            Assert.Equal("0" + separator + "25", Macro.NormalizeFraction("0,25"));
            // A string that mixes both separators throws FormatException instead of being read
            // under either culture.
            Assert.Throws<FormatException>(() => Macro.StoF("1,234.5"));
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void MacroAxesAndAngles()
    {
        // The result is 2, not -5, so the smallest axis is taken by magnitude.
        Assert.Equal(2f, Macro.SmallestAxis(new Vector3(-3, 2, -5)));
        // Angles wrap into the range -180 to 180, with 540 landing on 180 and -190 on 170.
        Assert.Equal(new Vector3(-10, 170, 180), Macro.ClampAngle(new Vector3(350, -190, 540)));
        Assert.Equal(-10f, Macro.ClampAngle(350f));
        Assert.Equal(10f, Macro.ClampAngle(-350f));
        // 350 first wraps to -10 and is then clamped to the lower bound of -5.
        Assert.Equal(-5f, Macro.MinMaxClamp(350f, -5f, 5f));
        Assert.Equal(45f, Macro.MinMaxClamp(90f, -45f, 45f));
    }

    [Fact]
    public void MacroTurnsMaterialsToFadeAndSetsTheirAlpha()
    {
        var materials = new[] { new Material { color = new Color(0.2f, 0.4f, 0.6f) }, new Material() };
        // The second material starts with the alpha-test keyword, so the test checks that fade
        // mode replaces it.
        materials[1].EnableKeyword("_ALPHATEST_ON");

        Macro.ChangeMaterialsModeToFadeMode(materials);
        Macro.SetMaterialAlpha(materials, 0.5f);

        foreach (var material in materials)
        {
            Assert.Equal(2f, material.GetFloat("_Mode"));
            Assert.Equal(5, material.ints["_SrcBlend"]);
            Assert.Equal(10, material.ints["_DstBlend"]);
            Assert.Equal(new[] { "_ALPHABLEND_ON" }, material.keywords);
            Assert.Equal(3000, material.renderQueue);
            Assert.Equal(0.5f, material.color.a);
        }
        // Setting the alpha changes only the alpha channel and keeps the RGB values.
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 0.5f), materials[0].color);
    }
}

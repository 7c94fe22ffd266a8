/*
 * Checks the shared helpers (numeral word forms, color and time strings, number scaling,
 * remapping) and the UI behaviours for counting tweens, single-fire buttons, long-press tooltips
 * and object pools. Engine-side tests run on EngineHost and step game time by hand. The
 * constructor and Dispose reset the host and set the main touch ID to -1 around every test, so
 * static state from one test does not leak into the next. The Engine collection keeps these tests
 * from running in parallel with each other.
 */
using System;
using System.Globalization;
using System.Linq;
using Galvaro.Tools;
using GameCore.Data;
using GameCore.Tools;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ToolsTests : IDisposable
{
    public ToolsTests()
    {
        EngineHost.Reset();
        UICamera.currentTouchID = -1;
    }

    public void Dispose()
    {
        UICamera.currentTouchID = -1;
        EngineHost.Reset();
    }

    /// <summary>
    /// 21 ends in 1 and takes the first form like 1, while 12 and 112, both ending in 12, take the
    /// third form even though their last digit is 2.
    /// </summary>
    [Theory]
    [InlineData(1, "очко")]
    [InlineData(21, "очко")]
    [InlineData(3, "очка")]
    [InlineData(0, "очков")]
    [InlineData(12, "очков")]
    [InlineData(112, "очков")]
    public void NumeralFormFollowsLastTwoDigits(int count, string expected)
    {
        Assert.Equal(expected, StringTools.GetProperNumeralString(count, "очко", "очка", "очков"));
    }

    /// <summary>
    /// The same cases feed both helpers, which must agree: 21 takes the first form like 1, 32 the
    /// second like 4, and 15 the third like 7.
    /// </summary>
    [Theory]
    [InlineData(1, "ок")]
    [InlineData(21, "ок")]
    [InlineData(4, "ше")]
    [InlineData(32, "ше")]
    [InlineData(7, "же")]
    [InlineData(15, "же")]
    public void NumericVerbAndSentencePickTheirForm(int value, string verb)
    {
        Assert.Equal(verb, StringTools.GetNumericVerb(value, new[] { "ок", "ше", "же" }));
        Assert.Equal(verb, StringTools.GetNumericSentense(value, "ок", "ше", "же"));
    }

    // As a skill's description gets the unit word after each number that carries the tag.
    [Fact]
    public void EachMeterTagGetsItsNumbersWord()
    {
        // The plain tag and the -rp tag use different word sets: 1 under -rp gets the same word
        // that 2 gets under the plain tag. Each tag and its brackets are replaced by one space and
        // the word.
        Assert.Equal("5 метров, 2 метра; 1 метра, 3 метров", GalvaroTextTool.CheckNumericValues("5[m], 2[m]; 1[m-rp], 3[m-rp]"));
    }

    [Fact]
    public void ColorHashIsTwoHexDigitsPerChannel()
    {
        // Each channel is scaled to 0–255 and written as two upper-case hex digits, so 0.5 gives
        // 7F (127). Alpha is left out, and the true flag wraps the result in square brackets.
        Assert.Equal("FF007F", StringTools.GetColorHash(new Color(1f, 0f, 0.5f, 0.2f), false));
        Assert.Equal("[00FF00]", StringTools.GetColorHash(new Color(0f, 1f, 0f), true));
    }

    [Theory]
    [InlineData(0, "0сек", " ", "0м")]
    [InlineData(59, "59сек", "00:00:59", "1м")]
    [InlineData(3725, "1ч 2м", "01:02:05", "2ч")]
    [InlineData(90000, "25ч 0м", "25:00:00", "1д")]
    public void CooldownTexts(int seconds, string shortText, string clock, string longText)
    {
        // 3725 seconds is 1 h 2 min 5 s: the short text drops the seconds, the clock shows all
        // three fields, and the long text gives 2 hours. 90000 seconds (25 h) keeps 25 in the hour
        // field, except in the long text, which gives 1 day. Zero gives a single space as its
        // clock text.
        Assert.Equal(shortText, StringTools.SecondsToCooldown(seconds));
        Assert.Equal(clock, StringTools.SecondsToCooldownExpanded(seconds));
        Assert.Equal(longText, StringTools.SecondsToLongCooldown(seconds));
    }

    [Fact]
    public void BigNumbersAreScaledWithTheirWord()
    {
        var culture = CultureInfo.CurrentCulture;
        // Invariant culture fixes the decimal point as '.'; the finally restores the original
        // culture for later tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            Assert.Equal("9999", StringTools.CookNumString(9999));
            // 12345 becomes 12.345 thousands, shown with two decimals as 12.35 and followed by the
            // key numeral_thousand.
            Assert.Equal("12.35 numeral_thousand", StringTools.CookNumString(12345));
            Assert.Equal("25.00 numeral_million", StringTools.CookNumString(25000000));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // As AudioManager maps a distance to pitch and to a falling volume.
    [Theory]
    [InlineData(5f, 0f, 10f, 0f, 100f, 50f)]
    [InlineData(-1f, 0f, 10f, 0f, 100f, 0f)]
    [InlineData(11f, 0f, 10f, 0f, 100f, 100f)]
    [InlineData(2f, 0f, 8f, 1f, 0f, 0.75f)]
    public void FloatLerpRemapsAndClamps(float val, float min, float max, float minRes, float maxRes, float expected)
    {
        // Values outside min..max clamp to the nearest result. In the last case the result range
        // runs downward, so 2 in 0..8 is a quarter of the way from 1 to 0, giving 0.75. The
        // comparison is to four decimal places.
        Assert.Equal(expected, MathUtils.FloatLerp(val, min, max, minRes, maxRes), 4);
    }

    // As UIRewards counts the reward up: from 0 after a delay, over the duration.
    [Fact]
    public void TweenValueCountsTheLabelUpOverGameTime()
    {
        var go = new GameObject("reward");
        var label = go.AddComponent<UILabel>();
        var tv = go.AddComponent<TweenValue>();
        tv.isShowPlus = true; tv.from = 0; tv.to = 100; tv.delay = 0.4f; tv.duration = 1f;
        GalvaroTweensAnimator.PlayFormStart(tv);
        // The label gets the start value at once, without the plus sign.
        Assert.Equal("0", label.text);

        EngineHost.Step(0.4f);
        Assert.Equal("0", label.text);
        // 0.9 s in total is 0.5 s past the 0.4 s delay, which is half of the 1 s duration, so the
        // count stands at 50.
        EngineHost.Step(0.5f);
        Assert.Equal("+50", label.text);
        EngineHost.Step(0.5f);
        Assert.Equal("+100", label.text);
        // Reaching the end value disables the tween.
        Assert.False(tv.enabled);
    }

    [Fact]
    public void SimpleButtonRunsHandlersOncePerClickAndOnlyForTheMainTouch()
    {
        var button = new GameObject("btn").AddComponent<GalvaroSimpleButton>();
        int clicks = 0, presses = 0;
        EventDelegate.Add(button.onClick, () => clicks++);
        EventDelegate.Add(button.onPress, () => presses++);
        EngineHost.Step(0.1f);

        // Two clicks in the same frame count once; after a step, a click counts again.
        button.SendMessage("OnClick");
        button.SendMessage("OnClick");
        Assert.Equal(1, clicks);
        EngineHost.Step(0.1f);
        button.SendMessage("OnClick");
        Assert.Equal(2, clicks);

        button.SendMessage("OnPress", true);
        button.SendMessage("OnPress", false);
        Assert.Equal(1, presses);

        EngineHost.Step(0.1f);
        // Touch ID -2 is not the main touch, so both the click and the press here are ignored.
        // With the main touch back, the disabled button still ignores the click.
        UICamera.currentTouchID = -2;
        button.SendMessage("OnClick");
        button.SendMessage("OnPress", true);
        UICamera.currentTouchID = -1;
        button.isEnabled = false;
        button.SendMessage("OnClick");
        Assert.Equal(2, clicks);
        Assert.Equal(1, presses);
    }

    // As the inventory shows an item's description while its icon is held.
    [Fact]
    public void LongPressShowsTheItemTooltipAfterTheHoldAndDropsItWhenTheFingerMoves()
    {
        CharactersStorage.Init();
        var item = CharactersStorage.Items.First();
        new GameObject("UI Root").AddComponent<UIRoot>();
        new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
        var tipGo = new GameObject("Tooltip");
        // AddComponent on an inactive object holds back its Awake until SetActive(true), so the
        // manager starts with all four widgets assigned.
        tipGo.SetActive(false);
        var tip = tipGo.AddComponent<TooltipManager>();
        tip.itemDescriptionWidget = new GameObject("desc").AddComponent<UIWidget>();
        tip.wgtLinear = new GameObject("linear").AddComponent<UIWidget>();
        tip.labelItemName = new GameObject("name").AddComponent<UILabel>();
        tip.labelItemDescription = new GameObject("text").AddComponent<UILabel>();
        tipGo.SetActive(true);

        var icon = new GameObject("Ico", typeof(BoxCollider));
        icon.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f);
        var press = icon.AddComponent<GalvaroLongPress>();
        press.itemTag = item.Key;
        EngineHost.Step(0.01f);

        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(Screen.width / 2f, Screen.height / 2f) });
        icon.SendMessage("OnPress", true);
        EngineHost.Step(0.1f);
        EngineHost.Step(0.1f);
        // After 0.2 s of hold no tooltip is shown yet. By 0.4 s it is shown, tied to this icon and
        // showing the item's title, so the hold time lies between the two.
        Assert.Null(tip.objPressDescription);
        EngineHost.Step(0.1f);
        EngineHost.Step(0.1f);
        Assert.Same(icon, tip.objPressDescription);
        Assert.Equal(item.Value.title, tip.labelItemName.text);

        // Moving the same finger 100 px sideways hides the tooltip, and the host must log no
        // exceptions while this happens.
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(Screen.width / 2f + 100f, Screen.height / 2f) });
        EngineHost.Step(0.1f);
        Assert.Null(tip.objPressDescription);
        Assert.Empty(EngineHost.Exceptions);
    }

    // As the map's numeric animations take labels from the pool and give them back by hiding them.
    [Fact]
    public void ObjectPoolReusesHiddenObjectsAndHidesAllWhenDisabled()
    {
        var poolGo = new GameObject("pool");
        // Awake is held back here too, so the pool starts with its anchor and prefab already set.
        poolGo.SetActive(false);
        var pool = poolGo.AddComponent<SimpleObjectPool>();
        pool.anchor = new GameObject("anchor");
        pool.prefab = new GameObject("prefab");
        poolGo.SetActive(true);
        // Starting the pool hides its prefab.
        Assert.False(pool.prefab.activeSelf);

        var a = pool.GetObject();
        var b = pool.GetObject();
        Assert.NotSame(a, b);
        Assert.Same(pool.anchor.transform, a.transform.parent);
        Assert.True(a.activeSelf);

        a.transform.localPosition = new Vector3(5f, 5f, 0f);
        a.SetActive(false);
        // A hidden object is handed out again before a new one is made, and its local position is
        // reset to zero.
        Assert.Same(a, pool.GetObject());
        Assert.Equal(Vector3.zero, a.transform.localPosition);

        // Disabling the pool hides every object it has handed out.
        poolGo.SetActive(false);
        Assert.False(a.activeSelf);
        Assert.False(b.activeSelf);
    }
}

/*
 * Drives the cross-promotion flow against the settings file read from disk. Tests seed the open
 * counter and direction index in PlayerPrefs, load the scene and step frames until the promotion
 * container appears. They check timing, layout and scale, click and close events, the age gate on
 * external links, the update alert, and failure when the settings can't be read. The helpers set
 * up the second open and pass the age gate, so each test only asserts outcomes.
 */
using System;
using UnityEngine;
using Xunit;

public class PromotionTests : SceneTest
{
    // The server's settings show a promotion on every second open, 3 seconds after the wake
    private RectTransform LoadOnSecondOpen(int dirIndex)
    {
        // Storing one prior open makes this load the second, which the comment above ties to
        // showing a promotion.
        PlayerPrefs.SetInt("CrossPromo:NumTimesOpened", 1);
        PlayerPrefs.SetInt("CrossPromo:PromoDirIndex", dirIndex);
        scene.Load();
        // Nothing may be shown at 2.5 seconds. RunUntil then steps until the container exists and
        // fails after 500 tenth-second steps.
        RunFor(2.5f);
        Assert.Null(Find("AdsContainer"));
        RunUntil(() => Find("AdsContainer") != null);
        return Find("AdsContainer");
    }

    private void TapLink(string link, string birthYear)
    {
        Tap(link);
        // The year is typed into the gate's input field before Confirm. The gate must close
        // whether or not the year passes.
        Find("BirthYear").GetComponent<UnityEngine.UI.InputField>().text = birthYear;
        Tap("Confirm");
        Assert.Null(Find("AgeGate"));
    }

    [Fact]
    public void PromotionShowsAfterTheDelayWithItsTapAreasAndMovesOnWrapping()
    {
        var container = LoadOnSecondOpen(2);
        // The stored index goes from 2 to 1 once this promotion is shown.
        Assert.Equal(1, PlayerPrefs.GetInt("CrossPromo:PromoDirIndex"));
        Assert.Equal(3, container.childCount);
        var close = (RectTransform)container.GetChild(0);
        Assert.Equal("close", close.gameObject.name);
        Assert.Equal(432, close.anchoredPosition.x);
        Assert.Equal(1024 - 16 - 64, close.anchoredPosition.y);
        // Compared to four decimal places, because scales are floats.
        Assert.Equal(0.5f / 0.5625f - 0.05f, container.localScale.x, 4);
    }

    [Fact]
    public void LandscapeDeviceGetsTheLandscapeImageAtTheSameScaleOnEachShow()
    {
        Screen.width = 1920;
        Screen.height = 1080;
        // The private field is turned off so closing leads on to the next promotion, whose link is
        // waited for. Its scale must equal the first show's.
        Host.Set(scene.promotionsManager, "showOnlyOnePromoPerVisit", false);
        var container = LoadOnSecondOpen(0);
        Assert.Equal(1024, container.sizeDelta.x);
        Assert.Equal(0.95f, container.localScale.x, 4);
        Tap("close");
        RunUntil(() => Find("itms-apps://apps.example.com/solitaire") != null);
        Assert.Equal(0.95f, container.localScale.x, 4);
    }

    [Fact]
    public void FirstOpenShowsNothingForFrequencyTwo()
    {
        scene.Load();
        RunFor(4);
        Assert.Null(Find("AdsContainer"));
    }

    [Fact]
    public void OtherTapIsReportedAsAClickAndCloseRemovesTheTapAreas()
    {
        string clicked = null, closed = null;
        // Tapping banner reports a click but no close. Close is reported only after one more
        // frame, leaving no tap areas and no tint.
        scene.promotionDisplay.OnBtnClickedEvent += t => clicked = t;
        scene.promotionDisplay.OnAdClosedDone += t => closed = t;
        var container = LoadOnSecondOpen(1);
        Tap("banner");
        Assert.Equal("InHouse", clicked);
        Assert.Null(closed);
        Tap("close");
        Host.Frame(0.1f);
        Assert.Equal("InHouse", closed);
        Assert.Equal(0, container.childCount);
        Assert.Null(Find("AdsTint"));
    }

    [Fact]
    public void AfterCloseTheNextPromotionLoadsUnlessOnlyOnePerVisit()
    {
        Host.Set(scene.promotionsManager, "showOnlyOnePromoPerVisit", false);
        LoadOnSecondOpen(0);
        Tap("close");
        RunUntil(() => Find("banner") != null);
    }

    [Fact]
    public void LinksOpenThroughTheAgeGateOnlyForAnOldEnoughYear()
    {
        const string market = "market://details?id=com.example.mahjong";
        LoadOnSecondOpen(0);
        // An empty year and one only twelve years back open nothing. Thirteen years back opens the
        // market link with referrer parameters appended, while the https link opens unchanged.
        TapLink(market, "");
        TapLink(market, (DateTime.Now.Year - 12).ToString());
        Assert.DoesNotContain("[opened]", output.ToString());
        TapLink(market, (DateTime.Now.Year - 13).ToString());
        Assert.Contains("[opened] " + market + "&referrer=utm_source%3Dcom.example.jigsaw%26utm_medium%3Dcrosspromo"
            + "%26utm_term%3Dcom.example.jigsaw%26utm_campaign%3Dwinter", output.ToString());
        TapLink("https://example.com/mahjong", "1990");
        Assert.Contains("[opened] https://example.com/mahjong\n", output.ToString());
    }

    [Fact]
    public void OldAppVersionIsAskedToUpdate()
    {
        // With version 0.9 the scene must print an Update Available alert to the captured output.
        Application.version = "0.9";
        scene.Load();
        RunUntil(() => output.ToString().Contains("[alert] Update Available"));
    }

    [Fact]
    public void SettingsThatCantBeHadFailInitAndShowNothing()
    {
        // Pointing the data client at a missing file makes initialisation log an error. Even on a
        // second open, no container appears four seconds later.
        Host.Set(scene.promotionsManager.GetComponent<DordaTor.DataClient>(), "settingsURL", SettingsURL + ".missing");
        PlayerPrefs.SetInt("CrossPromo:NumTimesOpened", 1);
        scene.Load();
        RunUntil(() => output.ToString().Contains("Error: AdsManager's DataClient failed to initialize"));
        RunFor(4);
        Assert.Null(Find("AdsContainer"));
    }
}

/*
 * Checks how StartUpObject creates the managers: with a LoadingControl they are made across frames
 * while the loading bar fills, and without one they all exist as soon as the object wakes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartUpTests
{
    private static GameObject MakeStartUpObject(bool isLoadingScreen)
    {
        // Inactive while its components are added, so all are there when it wakes, as in a scene
        GameObject startUpObject = TestWorld.Make("StartUpObject");
        // Kept inactive while its components are added, so all of them are there when it wakes.
        startUpObject.SetActive(false);
        startUpObject.AddComponent<StartUpObject>();
        if (isLoadingScreen)
        {
            startUpObject.AddComponent<LoadingControl>();
        }
        startUpObject.SetActive(true);
        return startUpObject;
    }

    [Fact]
    public void FramesOnTheStartUpObjectCreateEveryManagerWithTextsAndQuestions()
    {
        TestWorld.Reset();
        MakeStartUpObject(true);

        // Ten frames are enough for every manager to be created and for the texts and questions to
        // load.
        TestWorld.RunFrames(10);

        Assert.NotNull(SingletonMonoBehaviour<GameManager>.GetInstance());
        Assert.NotNull(SingletonMonoBehaviour<NavigationManager>.GetInstance());
        Assert.NotNull(Singleton<QuestionGroupManager>.GetInstance());
        Assert.NotNull(Singleton<PlayerManager>.GetInstance());
        Assert.NotNull(Singleton<ScoreManager>.GetInstance());
        Assert.NotNull(Singleton<NetClientManager>.GetInstance());
        Assert.NotNull(Singleton<SoundManager>.GetInstance());
        // No settings yet: Spanish, as the defaults say
        Assert.Equal("Español", Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_LANGUAGE_ES));
        // Every question must be loaded: 163 of them.
        Assert.Equal(163, Singleton<QuestionManager>.GetInstance().GetQuestionCount());
        Assert.Contains("CODES ARE EQUAL", TestWorld.GetLog());
    }

    [Fact]
    public void TheLoadingScreenCreatesOneManagerAFrameAndFillsTheBar()
    {
        TestWorld.Reset();
        Slider slider = TestWorld.Make<Slider>("SliderLoading");
        TestWorld.Make<Text>("TextLoadingTitle", slider.gameObject);
        TestWorld.Make<Text>("TextLoadingValue", slider.gameObject);
        StatsBarAnimatedControl statsBar = slider.gameObject.AddComponent<StatsBarAnimatedControl>();
        statsBar.mSlider = slider;
        // A cycle of zero makes the bar show its target value straight away.
        statsBar.mCycleSeconds = 0.0f;
        MakeStartUpObject(true);

        TestWorld.RunFrames(1);
        Assert.NotNull(Singleton<ConfigurationManager>.GetInstance());
        Assert.Null(Singleton<TextManager>.GetInstance());
        // After one frame the bar is at 1/8: eight steps, one manager a frame, with
        // NetClientManager made on the seventh and NavigationManager on the eighth, where the bar
        // reaches 1.0.
        Assert.Equal(0.125f, slider.value);

        TestWorld.RunFrames(6);
        Assert.NotNull(Singleton<NetClientManager>.GetInstance());
        Assert.Null(Singleton<SoundManager>.GetInstance());

        TestWorld.RunFrames(1);
        Assert.NotNull(SingletonMonoBehaviour<NavigationManager>.GetInstance());
        Assert.Equal(1.0f, slider.value);
        Assert.Equal("HI SCORE SCIENCE", slider.transform.GetChild(1).GetComponent<Text>().text);
    }

    [Fact]
    public void WithoutTheLoadingScreenGameManagerCreatesEveryManagerAtOnce()
    {
        TestWorld.Reset();
        MakeStartUpObject(false);

        // No frames are run: the managers exist as soon as SetActive(true) wakes the object.
        Assert.NotNull(Singleton<SoundManager>.GetInstance());
        Assert.NotNull(SingletonMonoBehaviour<NavigationManager>.GetInstance());
    }
}

/*
 * Plays the quiz scene end to end. MakeQuizScene builds the panels and named children that
 * GameQuizControl looks up. StartGame waits for the launch panel and presses OK, and each fact
 * then moves from panel to panel with WaitFor and Click, checking texts, mark colours, the timer
 * and the manager state. WaitFor runs frames until a panel's CanvasGroup is both interactable and
 * fully opaque. mErrorLogLengthAtStart is set in StartGame, so AssertNoExceptionSinceStart looks
 * only at what was logged after the game was built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class QuizTests
{
    /// <summary>
    /// Exact colours of the choice marks: the right choice turns this green and a wrongly chosen
    /// one turns red.
    /// </summary>
    private static readonly Color HIT_COLOUR = new Color(0.0f, 0.5f, 0.0f, 1.0f);
    private static readonly Color MISS_COLOUR = new Color(1.0f, 0.0f, 0.0f, 1.0f);

    /// <summary>
    /// The quiz scene's panels and what GameQuizControl looks up in them, by the prefix of each name:
    /// Text, Image (with a Text child), Slider (with a title and a value Text), Button (with a mark
    /// image and a label, flagging its clicks) and the timer (a spinning image, then its label).
    /// </summary>
    private static void MakeQuizScene()
    {
        GameObject canvas = TestWorld.Make("Canvas");
        MakePanel(canvas, "Launch", "TextLaunchTitle TextLaunchTest TextLaunchNormalCategory TextLaunchPointsNextRank ButtonLaunchOK ButtonLaunchCancel");
        MakePanel(canvas, "Turn", "TextTurnTitle ButtonTurnOK ImageTurnPlayer");
        MakePanel(canvas, "Question", "ImageTimer ImageHit ImageMiss ImageQuestionPlayer ImageQuestionPlayerTag ImageQuestionPicture TextQuestionScore TextQuestion TextQuestionAuthor ButtonChoice1 ButtonChoice2 ButtonChoice3 ButtonChoice4");
        MakePanel(canvas, "Response", "TextResponseScore TextResponseTitle TextResponseQuestion TextResponseShortExplanation ButtonResponseDetails ButtonResponseContinue ButtonResponseExit ImageResponsePlayerTag");
        MakePanel(canvas, "Details", "TextDetailsScore TextDetailsQuestion TextDetailsLongExplanation ButtonDetailsContinue ButtonDetailsExit ImageDetailsPlayerTag");
        MakePanel(canvas, "Review", "TextReviewTitle TextReviewScore TextReviewRankIncreased TextReviewSecretCode TextReviewPointsNextRank ButtonReviewOK SliderReviewHit SliderReviewAnswerTime ImageReviewPlayerTag");
        MakePanel(canvas, "Ranking", "TextRankingTitle TextRankingWait TextRankingGame ButtonRankingOK");
        MakePanel(canvas, "Winner", "TextWinnerTitle ButtonWinnerOK ImageWinnerPlayer SliderWinnerScore");
        MakePanel(canvas, "Exit", "TextExitTitle ButtonExitOK ButtonExitCancel ButtonExitRestart");
        // Panels fade in a quarter of a second
        TestWorld.Make<GameQuizControl>("GameQuizControl", canvas).mTransitionVelocityFactor = 4.0f;
    }

    private static void MakePanel(GameObject canvas, string panelName, string childNames)
    {
        // Each panel gets a CanvasGroup, which IsShown reads to tell whether the panel's fade-in
        // is finished.
        GameObject panel = TestWorld.Make("PanelGUI" + panelName, canvas);
        panel.AddComponent<CanvasGroup>();
        // ImageTimer is matched before the generic Image prefix; any name that is not Text, Image
        // or Slider becomes a button.
        foreach (string name in childNames.Split(' '))
        {
            if (name == "ImageTimer")
            {
                Image timer = TestWorld.Make<Image>(name, panel);
                TestWorld.Make<AnimationSpinning>("ImageTimerSpinning", timer.gameObject);
                TestWorld.Make<Text>("TextTimer", timer.gameObject);
                timer.gameObject.AddComponent<ImageTimerControl>();
            }
            else if (name.StartsWith("Text"))
            {
                TestWorld.Make<Text>(name, panel);
            }
            else if (name.StartsWith("Image"))
            {
                TestWorld.MakeWithText<Image>(name, panel);
            }
            else if (name.StartsWith("Slider"))
            {
                Slider slider = TestWorld.Make<Slider>(name, panel);
                // The title is the slider's child 0 and the value is child 1, which the winner
                // test reads.
                TestWorld.Make<Text>(name + "Title", slider.gameObject);
                TestWorld.Make<Text>(name + "Value", slider.gameObject);
                slider.gameObject.AddComponent<StatsBarAnimatedControl>().mSlider = slider;
            }
            else
            {
                Button button = TestWorld.Make<Button>(name, panel);
                // The mark image is the button's child 0, which MarkOf reads.
                TestWorld.Make<Image>(name + "Mark", button.gameObject);
                TestWorld.Make<Text>(name + "Text", button.gameObject);
                ButtonControl buttonControl = button.gameObject.AddComponent<ButtonControl>();
                buttonControl.mIsClickFlagUsed = true;
                buttonControl.mIsExtraImageUsed = true;
            }
        }
    }

    private static bool IsShown(string panelName)
    {
        CanvasGroup panel = GameObject.Find("PanelGUI" + panelName).GetComponent<CanvasGroup>();
        // A panel still fading in is not counted as shown, so clicks happen only on a finished
        // panel.
        return panel.interactable && panel.alpha >= 1.0f;
    }

    private static void WaitFor(string panelName)
    {
        // Up to 600 frames, about ten seconds at the 60 frames a second the timer test counts
        // with, before the assert fails.
        for (int frame = 0; frame < 600 && !IsShown(panelName); frame++)
        {
            Host.RunFrame();
        }
        Assert.True(IsShown(panelName), panelName + " panel not shown");
    }

    private static void Click(string buttonName)
    {
        GameObject.Find(buttonName).GetComponent<Button>().onClick.Invoke();
    }

    private static string TextOf(string name)
    {
        // GetComponentInChildren also checks the object itself, so this reads a Text directly or
        // the label of a button or image.
        return GameObject.Find(name).GetComponentInChildren<Text>().text;
    }

    private static Color MarkOf(int choiceIndex)
    {
        // The choice index is 0-based while the button names count from 1.
        return GameObject.Find("ButtonChoice" + (choiceIndex + 1)).transform.GetChild(0).GetComponent<Image>().color;
    }

    private static int mErrorLogLengthAtStart;

    private static void AssertNoExceptionSinceStart()
    {
        Assert.DoesNotContain("Exception", TestWorld.GetErrorLog().Substring(mErrorLogLengthAtStart));
    }

    private static void StartGame()
    {
        // Taken before the scene is built, so only errors from this game are checked later.
        mErrorLogLengthAtStart = TestWorld.GetErrorLog().Length;
        MakeQuizScene();
        TestWorld.RunFrames(1);
        WaitFor("Launch");
        // Click runs no frames; the next WaitFor lets the game react.
        Click("ButtonLaunchOK");
    }

    /// <summary>
    /// Waits for the question, clicks the right choice or the one after it, then waits for the
    /// response panel.
    /// </summary>
    private static Question AnswerQuestion(bool isRight, float secondsBeforeClick = 0.0f)
    {
        WaitFor("Question");
        // The delay starts after the question panel is fully shown, and the timer test shows that
        // the fade-in is not counted as answer time.
        TestWorld.RunSeconds(secondsBeforeClick);
        Question question = QuestionGroupManager.GetInstance().GetCurrentQuestion();
        int rightChoiceIndex = question.GetRightChoiceIndex();
        // The wrong pick is the next choice, wrapping round: right index 3 gives index 0, which is
        // ButtonChoice1.
        Click("ButtonChoice" + (1 + (isRight ? rightChoiceIndex : (rightChoiceIndex + 1) % 4)));
        WaitFor("Response");
        return question;
    }

    private static string GetText(TextManager.TextID textID)
    {
        return TextManager.GetInstance().GetText(textID);
    }

    [Fact]
    public void ASinglePlayerGameOfFastRightAnswersEarnsTwoHundredEachAndSavesTheRankPoints()
    {
        TestWorld.ResetWithManagers();
        // A player at rank 1 from an earlier game: 3000 points to the next rank
        ScoreManager.GetInstance().IncreaseRankPointsAndGetIsRankIncreased(2000);
        StartGame();

        for (int questionIndex = 0; questionIndex < 10; questionIndex++)
        {
            AnswerQuestion(true);
            // Each fast right answer adds 200, so after question n the score reads 200 × n.
            Assert.Equal((200 * (questionIndex + 1)).ToString(), TextOf("TextResponseScore"));
            Click("ButtonResponseContinue");
        }
        WaitFor("Review");

        Assert.Equal("2000", TextOf("TextReviewScore"));
        // A single space means no rank was gained.
        Assert.Equal(" ", TextOf("TextReviewRankIncreased"));
        Assert.Equal(1000, ScoreManager.GetInstance().GetPointsToNextRank());
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_QUIZ_POINTS_TO_NEXT_LEVEL) + "\n1000", TextOf("TextReviewPointsNextRank"));
        string settings = File.ReadAllText(Path.Combine(Application.persistentDataPath, "XML/Settings.xml"));
        // Both the rank and the points to the next rank must have been saved to Settings.xml.
        Assert.Contains("rk=\"" + ScoreManager.GetInstance().GetLocalRankAsString() + "\"", settings);
        Assert.Contains("nx=\"" + ScoreManager.GetInstance().GetPointsToNextRankAsString() + "\"", settings);
        // Gives the hit bar time to fill; ten right answers out of ten read 1.0.
        TestWorld.RunSeconds(3.0f);
        Assert.Equal(1.0f, GameObject.Find("SliderReviewHit").GetComponent<Slider>().value);

        Click("ButtonReviewOK");
        // Two frames let the menu scene load.
        TestWorld.RunFrames(2);
        Assert.Equal("SceneMenuMain", SceneManager.GetActiveScene().name);
        AssertNoExceptionSinceStart();
        // Every question names its picture with the extension
        Assert.DoesNotContain("File extension expected", TestWorld.GetErrorLog());
    }

    [Fact]
    public void AWrongAnswerOrATimeoutScoresNothingAndShowsTheMiss()
    {
        TestWorld.ResetWithManagers();
        StartGame();

        int rightChoiceIndex = AnswerQuestion(false).GetRightChoiceIndex();
        Assert.Equal("0", TextOf("TextResponseScore"));
        // The chosen wrong mark is red and the right one is still shown in green.
        Assert.Equal(MISS_COLOUR, MarkOf((rightChoiceIndex + 1) % 4));
        Assert.Equal(HIT_COLOUR, MarkOf(rightChoiceIndex));

        Click("ButtonResponseContinue");
        WaitFor("Question");
        // The marks are cleared for the next question.
        Assert.Equal(Color.clear, MarkOf(rightChoiceIndex));
        // 22.2 s passes the 22 s after which the timer ends, so the miss image shows and the
        // choices lock before the response panel comes up.
        TestWorld.RunSeconds(22.2f);
        Assert.True(GameObject.Find("ImageMiss").GetComponent<Image>().color.a > 0.5f);
        Assert.False(GameObject.Find("ButtonChoice1").GetComponent<Button>().interactable);
        WaitFor("Response");

        Assert.Equal("0", TextOf("TextResponseScore"));
        // Two misses give a hit rate of 0, and the time-out is stored as the full 22 s for the
        // second question.
        Assert.Equal(0.0f, PlayerManager.GetInstance().GetCurrentPlayerHitRate());
        Assert.Equal(22.0f, PlayerManager.GetInstance().GetPlayer(0).mResponseTimes[1]);
        AssertNoExceptionSinceStart();
    }

    [Fact]
    public void PlayersTakeTurnsAndTheWinnerPanelNamesTheHighestScorer()
    {
        TestWorld.ResetWithManagers();
        // Rank 1 plays silver: a pack of 20, half easy and half medium
        ScoreManager.GetInstance().IncreaseRankPointsAndGetIsRankIncreased(2000);
        // The two players alternate, so even question indexes belong to player 1 and the game runs
        // 20 questions.
        PlayerManager.GetInstance().SetNumberOfPlayersToBeCreated(2);
        string playerInitial = GetText(TextManager.TextID.TEXT_ID_QUIZ_PLAYER_INITIAL);
        StartGame();

        // Player 1 misses, player 2 hits; after each one's last question comes its review
        for (int questionIndex = 0; questionIndex < 20; questionIndex++)
        {
            WaitFor("Turn");
            Assert.Equal(playerInitial + (1 + questionIndex % 2), TextOf("ImageTurnPlayer"));
            Click("ButtonTurnOK");
            AnswerQuestion(questionIndex % 2 == 1);
            Assert.Equal(playerInitial + (1 + questionIndex % 2), TextOf("ImageResponsePlayerTag"));
            Click("ButtonResponseContinue");
            // Questions 18 and 19 are the tenth of player 1 and of player 2; after each one comes
            // that player's review, scoring 0 and 2000.
            if (questionIndex >= 18)
            {
                WaitFor("Review");
                Assert.Equal(questionIndex == 18 ? "0" : "2000", TextOf("TextReviewScore"));
                Click("ButtonReviewOK");
            }
        }
        WaitFor("Winner");

        Assert.Equal(playerInitial + "2", TextOf("ImageWinnerPlayer"));
        TestWorld.RunSeconds(4.0f);
        // Child 1 is the value text, which is shown with a trailing space.
        Assert.Equal("2000 ", GameObject.Find("SliderWinnerScore").transform.GetChild(1).GetComponent<Text>().text);
        // Still 3000, as it was before the game: the 2000 won here added no rank points.
        Assert.Equal(3000, ScoreManager.GetInstance().GetPointsToNextRank());
        AssertNoExceptionSinceStart();
    }

    [Fact]
    public void ATestGameAsksItsOwnPackWithoutRankPointsAndEndsOnTheFinishTestPanel()
    {
        TestWorld.ResetWithManagers();
        // Test 2 is a silver test: easy and medium questions
        QuestionGroupManager.GetInstance().SetCurrentTestIndex(2);
        // The test name comes back in the review between « and ».
        QuestionGroupManager.GetInstance().SetCurrentTestName("Plata");
        StartGame();

        List<Question> questionsAsked = new List<Question>();
        for (int questionIndex = 0; questionIndex < 10; questionIndex++)
        {
            questionsAsked.Add(AnswerQuestion(true));
            // In a test game the response shows only a space for the score and for the short
            // explanation.
            Assert.Equal(" ", TextOf("TextResponseScore"));
            Assert.Equal(" ", TextOf("TextResponseShortExplanation"));
            Click("ButtonResponseContinue");
        }
        WaitFor("Review");

        Assert.Equal("2000", TextOf("TextReviewScore"));
        Assert.StartsWith("« Plata »\n", TextOf("TextReviewPointsNextRank"));
        // Points to the next rank stay at 2000, so this test game's score of 2000 earned no rank
        // points.
        Assert.Equal(2000, ScoreManager.GetInstance().GetPointsToNextRank());
        Assert.Contains(questionsAsked, question => question.GetDifficultyLevel() == Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM);
        // Loading test 2 again must give the questions asked, the same objects in the same order.
        QuestionGroupManager.GetInstance().LoadQuestionPack(2);
        foreach (Question question in questionsAsked)
        {
            Assert.Same(QuestionGroupManager.GetInstance().GetCurrentQuestion(), question);
            QuestionGroupManager.GetInstance().AdvanceQuestionIndex();
        }

        Click("ButtonReviewOK");
        WaitFor("Exit");
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_QUIZ_FINISH_TEST), TextOf("TextExitTitle"));
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT), TextOf("ButtonExitOK"));
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_GENERAL_BACK), TextOf("ButtonExitCancel"));
        // Cancel goes back to where the exit panel was opened from: the review
        Click("ButtonExitCancel");
        WaitFor("Review");
        AssertNoExceptionSinceStart();
    }

    [Fact]
    public void SignedInCancelOnTheExitPanelGoesBackToTheResponseOrTheRankingItWasOpenedFrom()
    {
        TestWorld.ResetWithManagers();
        // The player is given a nickname and a game name and signs in before the game starts.
        PlayerManager.GetInstance().SetLocalPlayerNickname("Ann");
        PlayerManager.GetInstance().SetCurrentGameName("Global");
        NetClientManager.GetInstance().Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_IN, "secret1");
        StartGame();

        AnswerQuestion(true);
        // Opening the exit panel from the response and cancelling must return to the response.
        Click("ButtonResponseExit");
        WaitFor("Exit");
        Click("ButtonExitCancel");
        WaitFor("Response");

        // A miss ends a signed-in game: its review, then the ranking
        Click("ButtonResponseContinue");
        AnswerQuestion(false);
        Click("ButtonResponseContinue");
        WaitFor("Review");
        Click("ButtonReviewOK");
        WaitFor("Ranking");
        Click("ButtonRankingOK");
        WaitFor("Exit");
        Click("ButtonExitCancel");
        WaitFor("Ranking");
        AssertNoExceptionSinceStart();
    }

    [Fact]
    public void TheDetailsAreOfferedOnlyForALongExplanationOfTenCharactersOrMore()
    {
        TestWorld.ResetWithManagers();
        // A seed whose bronze pack opens with the one easy question that has a long explanation
        int seed = 0;
        do
        {
            UnityEngine.Random.InitState(++seed);
            QuestionGroupManager.GetInstance().CreateQuestionPack(QuestionGroupManager.QuizLevel.BRONZE, 1);
        }
        while (QuestionGroupManager.GetInstance().GetCurrentQuestion().GetLongExplanation().Length < 10);
        // The found seed is set again so that the game builds that same pack.
        UnityEngine.Random.InitState(seed);
        StartGame();
        Button buttonDetails = GameObject.Find("ButtonResponseDetails").GetComponent<Button>();

        Question question = AnswerQuestion(true);
        Assert.True(buttonDetails.gameObject.activeSelf);
        Click("ButtonResponseDetails");
        WaitFor("Details");
        Assert.StartsWith(question.GetLongExplanation(), TextOf("TextDetailsLongExplanation"));
        Click("ButtonDetailsContinue");

        question = AnswerQuestion(true);
        // The second question's long explanation is shorter than ten characters, so the details
        // button is hidden.
        Assert.True(question.GetLongExplanation().Length < 10);
        Assert.False(buttonDetails.gameObject.activeSelf);
        AssertNoExceptionSinceStart();
    }

    [Fact]
    public void TheTimerShowsThePrizeForTheTimeLeftTicksEachSecondAndEndsAfterTheExtraTime()
    {
        TestWorld.ResetWithManagers();
        // The first AudioSource found is used as the effects source; its clip is read each frame
        // and then cleared, so each tick is counted once.
        AudioSource effects = (AudioSource)UnityEngine.Object.FindObjectsOfType(typeof(AudioSource))[0];
        StartGame();
        ImageTimerControl timer = GameObject.Find("ImageTimer").GetComponent<ImageTimerControl>();
        WaitFor("Question");

        // The fade-in did not count
        Assert.Equal(0.0f, timer.GetSecondsUsed());
        Assert.Equal("+200   ", TextOf("ImageTimer"));
        // At 1.5 s, 3.5 s ... 21.5 s: 92.5 %, 82.5 % ... 2.5 % left, then into the extra time
        string[] prizes = { "200", "188", "176", "164", "152", "140", "130", "120", "110", "100", "100" };
        int ticks = 0;
        // 22 × 60 + 30 = 1350 frames, 22.5 s, goes half a second past the end of the timer.
        for (int frame = 1; frame <= 22 * 60 + 30; frame++)
        {
            Host.RunFrame();
            ticks += (effects.clip != null && effects.clip.name == "Tick01") ? 1 : 0;
            effects.clip = null;
            // Frames 90, 210, … 1290 are 1.5 s, 3.5 s … 21.5 s; frame / 120 picks the prize (90 /
            // 120 = 0 gives 200, 210 / 120 = 1 gives 188) and frame / 60 is the ticks so far (one
            // by 1.5 s).
            if (frame % 120 == 90)
            {
                Assert.Equal("+" + prizes[frame / 120] + "   ", TextOf("ImageTimer"));
                Assert.Equal(int.Parse(prizes[frame / 120]), ScoreManager.GetInstance().GetCurrentScorePrize());
                Assert.Equal(frame / 60, ticks);
                Assert.False(timer.IsTimeOver());
            }
        }

        Assert.True(timer.IsTimeOver());
        // The time used stops at 22 s, even though more time has passed.
        Assert.Equal(22.0f, timer.GetSecondsUsed());
    }

    [Fact]
    public void AnAnswerStopsTheTimerAndEarnsThePrizeShownWhenClicked()
    {
        TestWorld.ResetWithManagers();
        StartGame();

        // Clicks at 3.5 s, when the timer test shows a prize of 188.
        AnswerQuestion(true, 3.5f);

        Assert.Equal("188", TextOf("TextResponseScore"));
        Assert.Equal("+188   ", TextOf("ImageTimer"));
        float secondsUsed = GameObject.Find("ImageTimer").GetComponent<ImageTimerControl>().GetSecondsUsed();
        // The upper bound allows for the frames between the click and the timer stopping.
        Assert.InRange(secondsUsed, 3.5f, 3.55f);
        // With only one answer, the average response time equals that answer's time.
        Assert.Equal(secondsUsed, PlayerManager.GetInstance().GetCurrentPlayerAverageResponseTime());
    }
}

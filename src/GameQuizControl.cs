/*
 * Runs the quiz play scene as a state machine of nine UI panels, one per QuizStatus value, each
 * stored as a CanvasGroup at the list index equal to that value. Start finds every panel and
 * widget by GameObject name, builds the players and question pack, then requests the launch panel.
 * Each frame Update polls leaderboard replies and then either runs the idle handler of the current
 * panel or advances a fade. Idle handlers read ButtonControl click flags and call
 * RequestChangeStatus. A fade hides the old panel, HalfTransitionCallback fills the new one, and
 * StatusChangedCallback enables its buttons once it is fully shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// <c>GameQuizControl</c> is a componenet that controls most of game objects, animations, user interactions and application states within the PANEL MAIN game play scene.
/// </summary>
/// <see cref="UnityEngine.MonoBehaviour"/>
public class GameQuizControl : MonoBehaviour
{    
    /// <summary>
    /// These values double as indices into mCanvasGroups and mCanvasInactiveOpacity, so LAUNCH
    /// through EXIT must stay numbered 0 to 8, in the same order in which the Start methods add
    /// their panels. NONE at -1 means no panel, and QUIZ_STATII at 9 names no panel.
    /// </summary>
    public enum QuizStatus
    {
        /// <summary>
        /// NONE is the current status before the first panel appears, and the target status
        /// whenever no transition is running. It is never used as a list index.
        /// </summary>
        QUIZ_STATUS_NONE = -1,
        QUIZ_STATUS_LAUNCH = 0,
        QUIZ_STATUS_TURN,
        QUIZ_STATUS_QUESTION,
        QUIZ_STATUS_RESPONSE,
        QUIZ_STATUS_DETAILS,
        QUIZ_STATUS_REVIEW,
        QUIZ_STATUS_RANKING,
        QUIZ_STATUS_WINNER,
        QUIZ_STATUS_EXIT,

        QUIZ_STATII
    }

    /// <summary>
    /// Records which result overlay is animating on the question panel. Because NONE is -1 and the
    /// real results are 0 and 1, UpdateStatusQuestion can test for any set result with a single
    /// greater-than comparison.
    /// </summary>
    public enum HitStatus
    {
        HIT_STATUS_NONE = -1,
        HIT_STATUS_HIT = 0,
        HIT_STATUS_MISS,

        HIT_STATII
    }

    /// <summary>
    /// Alpha change per second during each half of a panel transition. At 1.0 the old panel fades
    /// from opaque to 0 in about one second and the new one fades in over about another second. The
    /// value is multiplied by unscaled delta time, so Time.timeScale does not slow it.
    /// </summary>
    public float mTransitionVelocityFactor = 1.0f;

    private const bool IS_CHOICE_BUTTON_SOUND_ENABLED = false; // there are other sounds being played anyway
    
    /// <summary>
    /// If set true, every single-player normal review reports a rank increase. Because of the
    /// short-circuit of ||, ScoreManager.IncreaseRankPointsAndGetIsRankIncreased would then not be
    /// called at all, so no rank points would be added.
    /// </summary>
    private const bool IS_RANK_INCREASE_ENABLED_FOR_TEST = false;
    private const bool IS_RANK_INCREASE_ENABLED_FOR_MULTIPLAYER = false;

    /// <summary>
    /// Chooses the details scrollbar direction and its starting value: true gives TopToBottom
    /// starting at 1, false gives BottomToTop starting at 0.
    /// </summary>
    private const bool IS_SCROLLBAR_DIRECTION_INVERTED = true;

    /// <summary>
    /// Seconds between swaps of the question credit line between the author name and the center
    /// name, counted while the question panel is idle.
    /// </summary>
    private const float DELAY_FOR_AUTHOR_TEXT_CHANGE_DURATION = 3.0f;

    /// <summary>
    /// Delay between a choice and the hit or miss reveal in a normal game.
    /// UpdateStatusQuestionSuspense counts its timer up to this same constant.
    /// </summary>
    private const float SUSPENSE_AFTER_CHOICE_NORMAL_DURATION = 1.75f;
    /// <summary>
    /// In a test game there is no reveal step, so this is the delay from the choice straight to the
    /// response panel.
    /// </summary>
    private const float SUSPENSE_AFTER_CHOICE_TEST_DURATION = 1.75f;
    /// <summary>
    /// Used in two places: the delay from a timeout to the response panel, and the delay from the
    /// suspense reveal to the response panel.
    /// </summary>
    private const float SUSPENSE_AFTER_TIMEOUT_DURATION = 1.0f;

    private const float RESPONSE_DURATION = 1.0f;

    /// <summary>
    /// A long explanation shorter than this many characters hides the Details button on the
    /// response panel. For example, a 9-character explanation hides it and a 10-character one
    /// allows it.
    /// </summary>
    private const int LONG_EXPLANATION_MINIMUM_LENGTH = 10;

    /// <summary>
    /// Read back from PlayerManager after the players are created. It is the divisor when questions
    /// left are split per player, so it must not be zero by the time the response or details panels
    /// compute that value.
    /// </summary>
    private int mNumberOfPlayers = 1;
    
    /// <summary>
    /// Level used to build single-player normal packs and to name the launch panel's category. It
    /// comes from the local rank after clamping.
    /// </summary>
    private QuestionGroupManager.QuizLevel mQuizLevelForNormalMode;
    
    /// <summary>
    /// True when QuestionGroupManager reports a current test index of 0 or more. Test games load a
    /// fixed pack, hide most score labels, skip the suspense reveal and never show the Details
    /// button.
    /// </summary>
    private bool mIsTestGame = false;

    /// <summary>
    /// False until the first question has been shown. The first entry to the question panel uses
    /// the pack's starting question; every later entry advances the question index first.
    /// </summary>
    private bool mIsFirstQuestionDone = false;

    /// <summary>
    /// Splits a transition into a fade-out half (true) and a fade-in half (false).
    /// RequestChangeStatus sets it true, and the end of each fade-in sets it true again for the
    /// next transition.
    /// </summary>
    private bool mIsTransitionFirstHalf = true;
    /// <summary>
    /// The panel being shown or, during a transition, the panel fading out. It takes the target's
    /// value only once the fade-in has finished.
    /// </summary>
    private QuizStatus mCurrentQuizStatus = QuizStatus.QUIZ_STATUS_NONE;
    /// <summary>
    /// The panel a transition is heading to. While this is NONE, UpdateStatus runs the current
    /// panel's handler instead of animating.
    /// </summary>
    private QuizStatus mTargetQuizStatus = QuizStatus.QUIZ_STATUS_NONE;

    private float mTimeToRealTimeRankRequest = 1.0f;

    // references to components are set at StartX methods
    // references to GUI objects inside canvases
    public List<CanvasGroup> mCanvasGroups = new List<CanvasGroup>();
    /// <summary>
    /// The alpha each panel fades down to when it is left. Every Start method adds 0.0, so a panel
    /// that is left becomes fully transparent. Its index matches mCanvasGroups.
    /// </summary>
    public List<float> mCanvasInactiveOpacity = new List<float>();

    // startup panel group members
    private Text mTextPlayerRank;

    private Button mButtonLaunchOK;
    private Button mButtonLaunchCancel;

    /// <summary>
    /// Unscaled seconds spent idle on the current panel. It is reset at each half-way point of a
    /// transition, and each time the question credit line swaps.
    /// </summary>
    private float mStatusSecondsPassed = 0.0f;

    // turn panel group members
    private Button mButtonTurnOK;

    private Image mImageTurnPlayer;

    // question panel group members
    private bool mIsTimeOver = false;

    private ImageTimerControl mImageTimerControl;

    private Text mTextQuestionScore;
    private Text mTextQuestion;
    private Text mTextQuestionAuthor;
    /// <summary>
    /// Credit names are stored as a single space rather than empty when a question has none.
    /// UpdateStatusQuestion alternates the label between these two values.
    /// </summary>
    private string mCurrentQuestionAuthorName = " ";
    private string mCurrentQuestionCenterName = " ";
    public List<Button> mButtonChoices = new List<Button>();
    /// <summary>
    /// One-based number of the correct choice. The matching button is at index mRightChoiceNumber
    /// minus one in mButtonChoices.
    /// </summary>
    private int mRightChoiceNumber = 1;

    private HitStatus mHitStatus = HitStatus.HIT_STATUS_NONE;
    /// <summary>
    /// While true, UpdateStatus calls UpdateStatusQuestionSuspense instead of UpdateStatusQuestion,
    /// so no new clicks or timeouts are read during the delay before the reveal.
    /// </summary>
    private bool mIsSuspenseEnabled = false;
    /// <summary>
    /// This field and the three below hold the suspense timer, the result of the click, the answer
    /// time and the chosen button. They are kept from the click until the reveal scores them, then
    /// cleared.
    /// </summary>
    private float mSuspenseSecondsPassed = 0.0f;
    private HitStatus mSuspenseHitStatus = HitStatus.HIT_STATUS_NONE;
    private float mSuspenseResponseSeconds = 0.0f;
    private int mSuspenseSelectedChoiceNumber = 1;
    /// <summary>
    /// The hit and miss overlays are hidden by alpha 0 at each new question, shown at full alpha by
    /// SetHitStatus, and animated by UpdateHitStatus.
    /// </summary>
    private Image mImageHit;
    private Image mImageMiss;
    /// <summary>
    /// Player badge on the question panel. It is visible only when there is more than one player.
    /// </summary>
    private Image mImagePlayer;

    private Image mImageQuestionPlayerTag;

    // response panel group members
    private Text mTextResponseScore;
    private Text mTextResponseTitle;
    private Text mTextResponseQuestion;
    private Text mTextResponseShortExplanation;
    private Button mButtonResponseDetails;
    private Button mButtonResponseContinue;
    private Button mButtonResponseExit;

    private Image mImageResponsePlayerTag;

    // details panel group members
    private bool mIsDetailsScrollbarUpdated = false;
    /// <summary>
    /// Set by SetUpDetailsScrollbar when the text needed no scrolling. The next idle Details frame
    /// then forces the scrollbar handle size back to 1.
    /// </summary>
    private bool mIsDetailsScrollbarFitNeeded = false;

    private Text mTextDetailsScore;
    private Text mTextDetailsQuestion;
    private Text mTextDetailsLongExplanation;
    private Button mButtonDetailsContinue;
    private Button mButtonDetailsExit;

    private Image mImageDetailsPlayerTag;

    // review panel group members
    private Button mButtonReviewOK;

    private Text mTextReviewScore;
    private Text mTextReviewRankIncreased;
    private Text mTextReviewSecretCode;
    private Text mTextReviewPointsNextRank;
    /// <summary>
    /// Animated bars on the review panel for hit rate and average answer time. They are configured
    /// again each time the review panel is filled.
    /// </summary>
    private StatsBarAnimatedControl mSliderReviewHitPercentage;
    private StatsBarAnimatedControl mSliderReviewAnswerTime;

    private Image mImageReviewPlayerTag;

    // ranking panel group members
    private Button mImageRankingRoot;
    private Button mButtonRankingOK;
    private Text mTextRankingWait;
    private Text mTextRankingGame;

    /// <summary>
    /// Seconds of idle time on the ranking panel since the last leaderboard request made from
    /// there. A new request goes out each time this reaches 16.
    /// </summary>
    float mRefreshSecondsPassed = 0;

    // winner panel group members
    private Button mButtonWinnerOK;
    private StatsBarAnimatedControl mSliderWinnerScore;

    private Image mImageWinnerPlayer;

    // exit panel group members
    private Button mButtonExitOK;
    private Button mButtonExitCancel;
    private Button mButtonExitRestart;


    /// <summary>
    /// StartCommonElements must run first: it recreates the three lists and sets mIsTestGame and
    /// mNumberOfPlayers, which the panel methods read. The panel methods then follow QuizStatus
    /// order, because each adds its CanvasGroup and indexes it by its status value straight away.
    /// </summary>
    private void Start()
    {
        // delegate specific components and panels init
        StartCommonElements();
        StartLaunchElements();
        StartTurnElements();
        StartQuestionElements();
        StartResponseElements();
        StartDetailsElements();
        StartReviewElements();
        StartRankingElements();
        StartWinnerElements();
        StartExitElements();
        
        // The current status is still NONE here, so this first transition skips the fade-out and
        // goes straight to filling and fading in the launch panel.
        RequestChangeStatus(QuizStatus.QUIZ_STATUS_LAUNCH);
    }

    /// <summary>
    /// <c>OnDestroy</c> updates background music to default game music when unloading game play scene.
    /// </summary>
    /// <returns>No return value.</returns>
    /// <remarks>
    /// This method is triggered by Unity evetn system.
    /// </remarks>
    private void OnDestroy()
    {
        // The default track is restored only when IsAudioSourceCollectionIntact returns true;
        // otherwise the music is left untouched.
        if (SoundManager.GetInstance().IsAudioSourceCollectionIntact())
        {
            SoundManager.GetInstance().ChangeBackgroundMusic(SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_1);
        }
    }

    /// <summary>
    /// <c>Update</c> polls and processes user events of each Unity Editor update.
    /// </summary>
    /// <returns>No return value.</returns>
    /// <remarks>
    /// This method is triggered by Unity evetn system.
    /// </remarks>
    private void Update()
    {
        // Network replies are polled every frame, whatever panel is shown, so a leaderboard reply
        // that arrives after the ranking panel is left still rebuilds the leaderboard.
        UpdateNet();

        // update current status with animation and any other needs
        UpdateStatus();
    }

    private void UpdateNet()
    {
        // Each IsRequestStatusRetrievedAndReset call checks one request type against one outcome.
        // On a successful leaderboard reply the board is cleared and rebuilt from the scores
        // ScoreManager imports, using the player index that import returns. The remaining branches
        // have empty bodies.
        if (NetClientManager.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, NetClientManager.RequestStatus.REQUEST_STATUS_SUCCESS))
        {
            MenuRankingControl.CleanLeaderboard(false);
            MenuRankingControl.BuildLeaderboard(ScoreManager.GetInstance().ImportScoreEntriesAndReturnPlayerIndex(false), true);

            if (mTimeToRealTimeRankRequest <= 0.0f)
                mTimeToRealTimeRankRequest = 1.0f;
        }
        else if (NetClientManager.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, NetClientManager.RequestStatus.REQUEST_STATUS_FAIL))
        {
        }

        if (NetClientManager.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2, NetClientManager.RequestStatus.REQUEST_STATUS_SUCCESS))
        {
        }
        else if (NetClientManager.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2, NetClientManager.RequestStatus.REQUEST_STATUS_FAIL))
        {
        }
    }

    /// <summary>
    /// <c>StartCommonElements</c> initializes and resets everything related to common stuff.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartCommonElements()
    {
        // A test index of -1 means no test is selected; any index of 0 or more makes this a test
        // game.
        mIsTestGame = QuestionGroupManager.GetInstance().GetCurrentTestIndex() > -1;

        // The rank is clamped to BRONZE..KID (0..5) so the cast always gives a valid quiz level.
        // For example, rank 7 gives level 5.
        int levelIndex = Mathf.Clamp(ScoreManager.GetInstance().GetLocalRank(), (int)QuestionGroupManager.QuizLevel.BRONZE, (int)QuestionGroupManager.QuizLevel.KID);
        mQuizLevelForNormalMode = (QuestionGroupManager.QuizLevel)levelIndex;

        // Previous players are removed before GetNumberOfPlayersToBeCreated new ones are added.
        // mNumberOfPlayers then reads the resulting count, not the requested one.
        PlayerManager.GetInstance().ClearPlayers();
        for (int playerIndex = 0; playerIndex < PlayerManager.GetInstance().GetNumberOfPlayersToBeCreated(); ++playerIndex)
        	PlayerManager.GetInstance().AddPlayer();
        mNumberOfPlayers = PlayerManager.GetInstance().GetNumberOfPlayers();

        // Being logged in takes precedence over a selected test: a logged-in player always gets
        // the challenge pack built with argument 100. Normal packs depend on both the quiz level
        // and the player count.
        if (NetClientManager.GetInstance().IsLoggedIn())
            QuestionGroupManager.GetInstance().CreateQuestionPackChallenge(100);
        else if (mIsTestGame)
            QuestionGroupManager.GetInstance().LoadQuestionPack(QuestionGroupManager.GetInstance().GetCurrentTestIndex());
        else
            QuestionGroupManager.GetInstance().CreateQuestionPack(mQuizLevelForNormalMode, mNumberOfPlayers);

        // These lists are replaced before any panel method fills them. Entries assigned in the
        // inspector are discarded, and index 0 always belongs to the launch panel.
        mCanvasGroups = new List<CanvasGroup>();
        mCanvasInactiveOpacity = new List<float>();
        mButtonChoices = new List<Button>();

        // The background track depends on LaunchSwitchAndGetResult: true gives MUSIC_2 and false
        // gives MUSIC_3.
        SoundManager.GetInstance().ChangeBackgroundMusic(
            SoundManager.GetInstance().LaunchSwitchAndGetResult()
                ? SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_2
                : SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_3);
    }

    /// <summary>
    /// <c>StartLaunchElements</c> initializes and resets everything related to launch panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartLaunchElements()
    {
        // Every Start method looks up objects by exact name and skips any it cannot find, leaving
        // the field null. The update handlers later use these fields without null checks, so each
        // named object must exist in the scene.
        GameObject goPanelGUILaunch = GameObject.Find("PanelGUILaunch");
        if (goPanelGUILaunch != null)
        {
            mCanvasGroups.Add(goPanelGUILaunch.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            // Indexing by QUIZ_STATUS_LAUNCH (0) right after the Add works only because this is
            // the first panel added to the freshly created list.
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_LAUNCH].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_LAUNCH].interactable = false;
            // Every panel starts transparent, non-interactive and not blocking raycasts. Only the
            // transition code raises its alpha and turns input back on.
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_LAUNCH].alpha = 0.0f;
        }

        GameObject goTextLaunchTitle = GameObject.Find("TextLaunchTitle");
        if (goTextLaunchTitle != null)
        {
            goTextLaunchTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_START_GAME_QUESTION);
        }
        
        GameObject goTextLaunchTest = GameObject.Find("TextLaunchTest");
        if (goTextLaunchTest != null)
        {
            // A test game shows the test name in guillemets on a second line. Normal games get a
            // single space, which this class uses throughout for blank text.
            goTextLaunchTest.GetComponent<Text>().text =
                mIsTestGame
                ? TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_LAUNCHING_TEST) + "\n« " + QuestionGroupManager.GetInstance().GetCurrentTestName() + " »"
                : " ";
        }

        GameObject goTextLaunchNormalCategory = GameObject.Find("TextLaunchNormalCategory");
        if (goTextLaunchNormalCategory != null)
        {
            // The category is the quiz level's name, read by offset from TEST_TYPE_BRONZE, so the
            // category text IDs must run in the same order as the quiz levels. For example, level 3
            // reads TEXT_ID_MENU_TEST_TYPE_BRONZE + 3.
            goTextLaunchNormalCategory.GetComponent<Text>().text =
                mIsTestGame
                ? " "
                : TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_CATEGORY) + " " + QuestionGroupManager.GetInstance().GetQuizLevelName(mQuizLevelForNormalMode);
        }

        GameObject goTextLaunchPointsNextRank = GameObject.Find("TextLaunchPointsNextRank");
        if (goTextLaunchPointsNextRank != null)
        {
            // Points needed for the next rank appear only in single-player normal games. Those are
            // the only games whose review raises rank points.
            goTextLaunchPointsNextRank.GetComponent<Text>().text =
                !mIsTestGame && mNumberOfPlayers == 1
                ? TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_POINTS_TO_NEXT_LEVEL) + "\n" + ScoreManager.GetInstance().GetPointsToNextRank()
                : " ";
        }

        GameObject goButtonLaunchOK = GameObject.Find("ButtonLaunchOK");
        if (goButtonLaunchOK != null)
        {

            mButtonLaunchOK = goButtonLaunchOK.GetComponent<Button>();
            mButtonLaunchOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT);
        }

        GameObject goButtonLaunchCancel = GameObject.Find("ButtonLaunchCancel");
        if (goButtonLaunchCancel != null)
        {
            mButtonLaunchCancel = goButtonLaunchCancel.GetComponent<Button>();
            mButtonLaunchCancel.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CANCEL);
        }
    }

    /// <summary>
    /// <c>StartTurnElements</c> initializes and resets everything related to turn panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartTurnElements()
    {
        GameObject goPanelGUITurn = GameObject.Find("PanelGUITurn");
        if (goPanelGUITurn != null)
        {
            mCanvasGroups.Add(goPanelGUITurn.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            // Index 1 is valid only if the launch panel was found and added before this one. A
            // missing earlier panel shifts every later index by one.
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_TURN].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_TURN].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_TURN].alpha = 0.0f;
        }

        GameObject goTextTurnTitle = GameObject.Find("TextTurnTitle");
        if (goTextTurnTitle != null)
        {
            goTextTurnTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_NEXT_TURN);
        }

        GameObject goButtonTurnOK = GameObject.Find("ButtonTurnOK");
        if (goButtonTurnOK != null)
        {
            mButtonTurnOK = goButtonTurnOK.GetComponent<Button>();
            mButtonTurnOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CONTINUE);
        }
        
        GameObject goImageTurnPlayer = GameObject.Find("ImageTurnPlayer");
        if (goImageTurnPlayer != null)
        {
            mImageTurnPlayer = goImageTurnPlayer.GetComponent<Image>();
            // The badge's first child Text holds the player label. It is filled each time the turn
            // panel is entered.
            mImageTurnPlayer.transform.GetChild(0).GetComponent<Text>().text = " ";
        }
    }

    /// <summary>
    /// <c>StartQuestionElements</c> initializes and resets everything related to question panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartQuestionElements()
    {
        GameObject goPanelGUIQuestion = GameObject.Find("PanelGUIQuestion");
        if (goPanelGUIQuestion != null)
        {
            mCanvasGroups.Add(goPanelGUIQuestion.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_QUESTION].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_QUESTION].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_QUESTION].alpha = 0.0f;
        }
        
        GameObject goImageTimer = GameObject.Find("ImageTimer");
        if (goImageTimer != null)
        {
            mImageTimerControl = goImageTimer.GetComponent<ImageTimerControl>();
            // Each timer label is built from a prefix, a ScoreManager hit-score constant and a
            // suffix, one label per band named by the setter method.
            mImageTimerControl.SetLabelPrefix("+");
            mImageTimerControl.SetLabelSuffix("   "); // spaces for text formatting
            mImageTimerControl.SetLabel99p5AndGreater(ScoreManager.DEFAULT_HIT_SCORE.ToString());
            mImageTimerControl.SetLabel90AndGreater(ScoreManager.DEFAULT_HIT_SCORE_9p95_10.ToString());
            mImageTimerControl.SetLabel80AndGreater(ScoreManager.DEFAULT_HIT_SCORE_9_10.ToString());
            mImageTimerControl.SetLabel70AndGreater(ScoreManager.DEFAULT_HIT_SCORE_8_10.ToString());
            mImageTimerControl.SetLabel60AndGreater(ScoreManager.DEFAULT_HIT_SCORE_7_10.ToString());
            mImageTimerControl.SetLabel50AndGreater(ScoreManager.DEFAULT_HIT_SCORE_6_10.ToString());
            mImageTimerControl.SetLabel40AndGreater(ScoreManager.DEFAULT_HIT_SCORE_5_10.ToString());
            mImageTimerControl.SetLabel30AndGreater(ScoreManager.DEFAULT_HIT_SCORE_4_10.ToString());
            mImageTimerControl.SetLabel20AndGreater(ScoreManager.DEFAULT_HIT_SCORE_3_10.ToString());
            mImageTimerControl.SetLabel10AndGreater(ScoreManager.DEFAULT_HIT_SCORE_2_10.ToString());
            mImageTimerControl.SetLabelLessThan10(ScoreManager.DEFAULT_HIT_SCORE_1_10.ToString());
        }

        GameObject goImageHit = GameObject.Find("ImageHit");
        if (goImageHit != null)
        {
            mImageHit = goImageHit.GetComponent<Image>();
        }

        GameObject goImageMiss = GameObject.Find("ImageMiss");
        if (goImageMiss != null)
        {
            mImageMiss = goImageMiss.GetComponent<Image>();
        }

        GameObject goImagePlayer = GameObject.Find("ImageQuestionPlayer");
        if (goImagePlayer != null)
        {
            mImagePlayer = goImagePlayer.GetComponent<Image>();
            mImagePlayer.transform.GetChild(0).GetComponent<Text>().text = " ";
        }

        GameObject goImageQuestionPlayerTag = GameObject.Find("ImageQuestionPlayerTag");
        if (goImageQuestionPlayerTag != null)
        {
            mImageQuestionPlayerTag = goImageQuestionPlayerTag.GetComponent<Image>();
            mImageQuestionPlayerTag.transform.GetChild(0).GetComponent<Text>().text = " ";
        }

        GameObject goTextQuestionScore = GameObject.Find("TextQuestionScore");
        if (goTextQuestionScore != null)
        {
            mTextQuestionScore = goTextQuestionScore.GetComponentInChildren<Text>();
            mTextQuestionScore.text = " ";
        }

        GameObject goTextQuestion = GameObject.Find("TextQuestion");
        if (goTextQuestion != null)
        {
            mTextQuestion = goTextQuestion.GetComponentInChildren<Text>();
            mTextQuestion.text = " ";
        }
        
        GameObject goTextQuestionAuthor = GameObject.Find("TextQuestionAuthor");
        if (goTextQuestionAuthor != null)
        {
            mTextQuestionAuthor = goTextQuestionAuthor.GetComponentInChildren<Text>();
            mTextQuestionAuthor.text = " ";
        }

        // Buttons ButtonChoice1 to ButtonChoice4 are added in order, so list index equals choice
        // number minus one. A missing button shortens the list and shifts the ones after it.
        for (int choiceIndex = 0; choiceIndex < 4; ++choiceIndex)
        {
            GameObject goButtonChoice = GameObject.Find("ButtonChoice" + (choiceIndex + 1));
            if (goButtonChoice != null)
            {
                mButtonChoices.Add(goButtonChoice.GetComponent<Button>());
                mButtonChoices[mButtonChoices.Count - 1].GetComponentInChildren<Text>().text = " ";
                // Click sounds on the choice buttons follow IS_CHOICE_BUTTON_SOUND_ENABLED.
                mButtonChoices[mButtonChoices.Count - 1].GetComponent<ButtonControl>().mIsSoundEnabled = IS_CHOICE_BUTTON_SOUND_ENABLED;
            }
        }
        
        // Until the first question is shown, choice 1 is marked as the correct one.
        // HalfTransitionCallback overwrites every validation value for each question.
        mRightChoiceNumber = 1;
        mIsSuspenseEnabled = false;
        mSuspenseSecondsPassed = 0.0f;
        mSuspenseHitStatus = HitStatus.HIT_STATUS_NONE;
        mSuspenseResponseSeconds = 0.0f;
        mSuspenseSelectedChoiceNumber = 1;
        for (int choiceIndex = 0; choiceIndex < mButtonChoices.Count; ++choiceIndex)
            mButtonChoices[choiceIndex].GetComponent<ButtonControl>().SetValidationValue(((mRightChoiceNumber - 1) == choiceIndex) ? ButtonControl.ValidationValue.VALIDATION_VALUE_HIT : ButtonControl.ValidationValue.VALIDATION_VALUE_MISS);
    }

    /// <summary>
    /// <c>StartResponseElements</c> initializes and resets everything related to response panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartResponseElements()
    {
        GameObject goPanelGUIResponse = GameObject.Find("PanelGUIResponse");
        if (goPanelGUIResponse != null)
        {
            mCanvasGroups.Add(goPanelGUIResponse.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_RESPONSE].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_RESPONSE].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_RESPONSE].alpha = 0.0f;
        }

        GameObject goTextResponseScore = GameObject.Find("TextResponseScore");
        if (goTextResponseScore != null)
        {
            mTextResponseScore = goTextResponseScore.GetComponent<Text>();
            mTextResponseScore.text = " ";
        }

        GameObject goTextResponseTitle = GameObject.Find("TextResponseTitle");
        if (goTextResponseTitle != null)
        {
            mTextResponseTitle = goTextResponseTitle.GetComponent<Text>();
            mTextResponseTitle.text = " ";
        }

        GameObject goTextResponseQuestion = GameObject.Find("TextResponseQuestion");
        if (goTextResponseQuestion != null)
        {
            mTextResponseQuestion = goTextResponseQuestion.GetComponent<Text>();
            mTextResponseQuestion.text = " ";
        }

        GameObject goTextResponseShortExplanation = GameObject.Find("TextResponseShortExplanation");
        if (goTextResponseShortExplanation != null)
        {
            mTextResponseShortExplanation = goTextResponseShortExplanation.GetComponent<Text>();
            mTextResponseShortExplanation.text = " ";
        }

        GameObject goButtonResponseDetails = GameObject.Find("ButtonResponseDetails");
        if (goButtonResponseDetails != null)
        {
            mButtonResponseDetails = goButtonResponseDetails.GetComponent<Button>();
            mButtonResponseDetails.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_DETAILED_ANSWER);

            // In test and logged-in games the Details button starts hidden. HalfTransitionCallback
            // decides its visibility again on every entry to the response panel.
            if (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn())
            {
                mButtonResponseDetails.interactable = false;
                mButtonResponseDetails.enabled = false;
                mButtonResponseDetails.gameObject.SetActive(false);
            }
        }

        GameObject goButtonResponseContinue = GameObject.Find("ButtonResponseContinue");
        if (goButtonResponseContinue != null)
        {
            mButtonResponseContinue = goButtonResponseContinue.GetComponent<Button>();
            mButtonResponseContinue.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CONTINUE);
        }

        GameObject goButtonResponseExit = GameObject.Find("ButtonResponseExit");
        if (goButtonResponseExit != null)
        {
            mButtonResponseExit = goButtonResponseExit.GetComponent<Button>();
            mButtonResponseExit.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_EXIT);
        }

        GameObject goImageResponsePlayerTag = GameObject.Find("ImageResponsePlayerTag");
        if (goImageResponsePlayerTag != null)
        {
            mImageResponsePlayerTag = goImageResponsePlayerTag.GetComponent<Image>();
            mImageResponsePlayerTag.transform.GetChild(0).GetComponent<Text>().text = " ";
        }
    }

    /// <summary>
    /// <c>StartDetailsElements</c> initializes and resets everything related to details panel group.
    /// </summary>
    private void StartDetailsElements()
    {
        // Both scrollbar flags start cleared, so nothing runs in UpdateStatusDetails until Details
        // content has been set.
        mIsDetailsScrollbarUpdated = false;
        mIsDetailsScrollbarFitNeeded = false;

        GameObject goPanelGUIDetails = GameObject.Find("PanelGUIDetails");
        if (goPanelGUIDetails != null)
        {
            mCanvasGroups.Add(goPanelGUIDetails.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_DETAILS].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_DETAILS].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_DETAILS].alpha = 0.0f;
        }

        GameObject goTextDetailsScore = GameObject.Find("TextDetailsScore");
        if (goTextDetailsScore != null)
        {
            mTextDetailsScore = goTextDetailsScore.GetComponent<Text>();
            mTextDetailsScore.GetComponentInChildren<Text>().text = " ";
        }

        GameObject goTextDetailsQuestion = GameObject.Find("TextDetailsQuestion");
        if (goTextDetailsQuestion != null)
        {
            mTextDetailsQuestion = goTextDetailsQuestion.GetComponent<Text>();
            mTextDetailsQuestion.text = " ";
        }

        // fit long explanation text size to scroll motion user experience
        GameObject goTextDetailsLongExplanation = GameObject.Find("TextDetailsLongExplanation");
        if (goTextDetailsLongExplanation != null)
        {
            mTextDetailsLongExplanation = goTextDetailsLongExplanation.GetComponent<Text>();

            // The long explanation starts as a 400-asterisk placeholder and is moved to y 10000.
            // BeforeStatusChangedCallback restores this same state on every transition that does
            // not enter Details from another panel.
            int NUMBER_OF_ASTERISKS = 400; // longest required multiline text I've found
            char[] aAsterisks = new char[NUMBER_OF_ASTERISKS];
            for (int charIndex = 0; charIndex < NUMBER_OF_ASTERISKS; ++charIndex)
                aAsterisks[charIndex] = '*';
            
            mTextDetailsLongExplanation.text = new string(aAsterisks);
            
            mTextDetailsLongExplanation.transform.localScale.Set(mTextDetailsLongExplanation.transform.localScale.x, 100.0f, mTextDetailsLongExplanation.transform.localScale.z);
            mTextDetailsLongExplanation.transform.localPosition = new Vector3(mTextDetailsLongExplanation.transform.localPosition.x, 10000, mTextDetailsLongExplanation.transform.localPosition.z);
        }

        // Runs once at start against the placeholder. The line count it reads comes from the text
        // generator's cached layout.
        SetUpDetailsScrollbar();

        GameObject goButtonDetailsContinue = GameObject.Find("ButtonDetailsContinue");
        if (goButtonDetailsContinue != null)
        {
            mButtonDetailsContinue = goButtonDetailsContinue.GetComponent<Button>();
            mButtonDetailsContinue.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CONTINUE);
        }

        GameObject goButtonDetailsExit = GameObject.Find("ButtonDetailsExit");
        if (goButtonDetailsExit != null)
        {
            mButtonDetailsExit = goButtonDetailsExit.GetComponent<Button>();
            mButtonDetailsExit.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_BACK);
        }

        GameObject goImageDetailsPlayerTag = GameObject.Find("ImageDetailsPlayerTag");
        if (goImageDetailsPlayerTag != null)
        {
            mImageDetailsPlayerTag = goImageDetailsPlayerTag.GetComponent<Image>();
            mImageDetailsPlayerTag.transform.GetChild(0).GetComponent<Text>().text = " ";
        }
    }

    /// <summary>
    /// <c>StartReviewElements</c> initializes and resets everything related to review panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartReviewElements()
    {
        GameObject goPanelGUIReview = GameObject.Find("PanelGUIReview");
        if (goPanelGUIReview != null)
        {
            mCanvasGroups.Add(goPanelGUIReview.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_REVIEW].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_REVIEW].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_REVIEW].alpha = 0.0f;
        }

        GameObject goTextReviewTitle = GameObject.Find("TextReviewTitle");
        if (goTextReviewTitle != null)
        {
            goTextReviewTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_FINAL_RESULT);
        }

        GameObject goTextReviewScore = GameObject.Find("TextReviewScore");
        if (goTextReviewScore != null)
        {
            mTextReviewScore = goTextReviewScore.GetComponent<Text>();
            mTextReviewScore.text = " ";
        }

        GameObject goTextReviewRankIncreased = GameObject.Find("TextReviewRankIncreased");
        if (goTextReviewRankIncreased != null)
        {
            mTextReviewRankIncreased = goTextReviewRankIncreased.GetComponent<Text>();
            mTextReviewRankIncreased.text = " ";
        }

        GameObject goTextReviewSecretCode = GameObject.Find("TextReviewSecretCode");
        if (goTextReviewSecretCode != null)
        {
            mTextReviewSecretCode = goTextReviewSecretCode.GetComponent<Text>();
            mTextReviewSecretCode.text = " ";
        }

        GameObject goTextReviewPointsNextRank = GameObject.Find("TextReviewPointsNextRank");
        if (goTextReviewPointsNextRank != null)
        {
            mTextReviewPointsNextRank = goTextReviewPointsNextRank.GetComponent<Text>();
            mTextReviewPointsNextRank.text = " ";
        }

        GameObject goButtonReviewOK = GameObject.Find("ButtonReviewOK");
        if (goButtonReviewOK != null)
        {
            mButtonReviewOK = goButtonReviewOK.GetComponent<Button>();
            mButtonReviewOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT);

            // In multiplayer, test and logged-in games, the review OK button only raises a click
            // flag for UpdateStatusReview. In a single-player normal game it loads SceneMenuMain
            // itself, so UpdateStatusReview has no branch for that case.
            if (mNumberOfPlayers > 1)
            {
                mButtonReviewOK.GetComponent<ButtonControl>().mIsClickFlagUsed = true;
                mButtonReviewOK.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = string.Empty;
            }
            else if (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn())
            {
                mButtonReviewOK.GetComponent<ButtonControl>().mIsClickFlagUsed = true;
                mButtonReviewOK.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = string.Empty;
            }
            else
            {
                mButtonReviewOK.GetComponent<ButtonControl>().mIsClickFlagUsed = false;
                mButtonReviewOK.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = "SceneMenuMain";
            }
        }

        GameObject goSliderReviewHit = GameObject.Find("SliderReviewHit");
        if (goSliderReviewHit != null)
        {
            mSliderReviewHitPercentage = goSliderReviewHit.GetComponent<StatsBarAnimatedControl>();
            // Clears any bar value and animation time left over from a previous game before the
            // review panel is ever shown.
            mSliderReviewHitPercentage.ResetTimeAndValue();
            goSliderReviewHit.transform.GetChild(0).GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_HIT_RATE);
        }

        GameObject goSliderReviewAnswerTime = GameObject.Find("SliderReviewAnswerTime");
        if (goSliderReviewAnswerTime != null)
        {
            mSliderReviewAnswerTime = goSliderReviewAnswerTime.GetComponent<StatsBarAnimatedControl>();
            mSliderReviewAnswerTime.ResetTimeAndValue();
            goSliderReviewAnswerTime.transform.GetChild(0).GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_AVERAGE_RESPONSE_TIME);
        }

        GameObject goImageReviewPlayerTag = GameObject.Find("ImageReviewPlayerTag");
        if (goImageReviewPlayerTag != null)
        {
            mImageReviewPlayerTag = goImageReviewPlayerTag.GetComponent<Image>();
            mImageReviewPlayerTag.transform.GetChild(0).GetComponent<Text>().text = " ";
        }
    }

    /// <summary>
    /// <c>StartRankingElements</c> initializes and resets everything related to ranking panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartRankingElements()
    {
        GameObject goPanelGUIRanking= GameObject.Find("PanelGUIRanking");
        if (goPanelGUIRanking != null)
        {
            mCanvasGroups.Add(goPanelGUIRanking.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_RANKING].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_RANKING].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_RANKING].alpha = 0.0f;
        }
        
        GameObject goTextRankingTitle = GameObject.Find("TextRankingTitle");
        if (goTextRankingTitle != null)
        {
            goTextRankingTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_RANKING_TITLE);
        }

        GameObject goTextRankingWait = GameObject.Find("TextRankingWait");
        if (goTextRankingWait != null)
        {
            mTextRankingWait = goTextRankingWait.GetComponent<Text>();
            mTextRankingWait.text = " ";
        }

        GameObject goTextRankingGame = GameObject.Find("TextRankingGame");
        if (goTextRankingGame != null)
        {
            mTextRankingGame = goTextRankingGame.GetComponent<Text>();
            // The ranking panel shows the current game name. UpdateStatusRanking and
            // HalfTransitionCallback request the leaderboard with this same name.
            mTextRankingGame.text = PlayerManager.GetInstance().GetCurrentGameName();
        }

        GameObject goButtonRankingOK = GameObject.Find("ButtonRankingOK");
        if (goButtonRankingOK != null)
        {
            mButtonRankingOK = goButtonRankingOK.GetComponent<Button>();
            mButtonRankingOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CONTINUE);
        }
    }

    /// <summary>
    /// <c>StartWinnerElements</c> initializes and resets everything related to winner panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartWinnerElements()
    {
        GameObject goPanelGUIWinner = GameObject.Find("PanelGUIWinner");
        if (goPanelGUIWinner != null)
        {
            mCanvasGroups.Add(goPanelGUIWinner.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_WINNER].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_WINNER].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_WINNER].alpha = 0.0f;
        }

        GameObject goTextWinnerTitle = GameObject.Find("TextWinnerTitle");
        if (goTextWinnerTitle != null)
        {
            goTextWinnerTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_WINNER);
        }
        
        GameObject goButtonWinnerOK = GameObject.Find("ButtonWinnerOK");
        if (goButtonWinnerOK != null)
        {
            mButtonWinnerOK = goButtonWinnerOK.GetComponent<Button>();
            mButtonWinnerOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CONTINUE);
        }
        
        GameObject goImageWinnerPlayer = GameObject.Find("ImageWinnerPlayer");
        if (goImageWinnerPlayer != null)
        {
            mImageWinnerPlayer = goImageWinnerPlayer.GetComponent<Image>();
            mImageWinnerPlayer.transform.GetChild(0).GetComponent<Text>().text = " ";
        }

        GameObject goSliderWinnerScore = GameObject.Find("SliderWinnerScore");
        if (goSliderWinnerScore != null)
        {
            mSliderWinnerScore = goSliderWinnerScore.GetComponent<StatsBarAnimatedControl>();
            mSliderWinnerScore.ResetTimeAndValue();
            goSliderWinnerScore.transform.GetChild(0).GetComponent<Text>().text = " ";
        }
    }

    /// <summary>
    /// <c>StartExitElements</c> initializes and resets everything related to exit panel group.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StartExitElements()
    {
        GameObject goPanelGUIExit = GameObject.Find("PanelGUIExit");
        if (goPanelGUIExit != null)
        {
            mCanvasGroups.Add(goPanelGUIExit.GetComponent<CanvasGroup>());
            mCanvasInactiveOpacity.Add(0.0f);
            // EXIT is index 8, the last panel. It is correct only if all eight earlier panels were
            // found and added in order.
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_EXIT].blocksRaycasts = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_EXIT].interactable = false;
            mCanvasGroups[(int)QuizStatus.QUIZ_STATUS_EXIT].alpha = 0.0f;
        }

        GameObject goTextExitTitle = GameObject.Find("TextExitTitle");
        if (goTextExitTitle != null)
        {
            goTextExitTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_QUIT_GAME_QUESTION);
        }

        GameObject goButtonExitOK = GameObject.Find("ButtonExitOK");
        if (goButtonExitOK != null)
        {
            mButtonExitOK = goButtonExitOK.GetComponent<Button>();
            mButtonExitOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_EXIT);
        }

        GameObject goButtonExitCancel = GameObject.Find("ButtonExitCancel");
        if (goButtonExitCancel != null)
        {
            mButtonExitCancel = goButtonExitCancel.GetComponent<Button>();
            mButtonExitCancel.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CANCEL);
        }

        GameObject goButtonExitRestart = GameObject.Find("ButtonExitRestart");
        if (goButtonExitRestart != null)
        {
            mButtonExitRestart = goButtonExitRestart.GetComponent<Button>();
            mButtonExitRestart.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_RESTART);
        }
    }

    /// <summary>
    /// <c>UpdateStatusLaunch</c> updates status <c>QUIZ_STATUS_LAUNCH</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusLaunch()
    {
        // The click flag is reset as soon as it is seen, so one click causes one status change.
        // The cancel button's flag is not read by this handler.
        if (mButtonLaunchOK.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonLaunchOK.GetComponent<ButtonControl>().ResetClickFlag();
            // A single player goes straight to a question; with several players the turn panel is
            // shown first.
            RequestChangeStatus(GetQuestionOrTurnStatusDependingOnTheNumberOfPlayers());
        }
    }

    /// <summary>
    /// <c>UpdateStatusTurn</c> updates status <c>QUIZ_STATUS_TURN</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusTurn()
    {
        if (mButtonTurnOK.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonTurnOK.GetComponent<ButtonControl>().ResetClickFlag();
            RequestChangeStatus(QuizStatus.QUIZ_STATUS_QUESTION);
        }
    }

    /// <summary>
    /// <c>UpdateStatusQuestion</c> updates status <c>QUIZ_STATUS_QUESTION</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusQuestion()
    {
        // Scans the choices in order and stops at the first one with a raised click flag.
        // selectedChoiceNumber stays 0 when nothing was clicked; a click on the third button gives
        // 3.
        int selectedChoiceNumber = 0;
        bool foundChoice = true;
        for (int choiceIndex = 0; (foundChoice && choiceIndex < mButtonChoices.Count); ++choiceIndex)
        {
            if (mButtonChoices[choiceIndex].GetComponent<ButtonControl>().IsClickFlagOn())
            {
                mButtonChoices[choiceIndex].GetComponent<ButtonControl>().ResetClickFlag();
                selectedChoiceNumber = choiceIndex + 1;
                foundChoice = false;
            }
        }

        // With author "A" and center "B", the label reads A, then B after 3 s, then A again. If
        // the other name is blank (a single space), the label keeps its current text.
        if (mStatusSecondsPassed >= DELAY_FOR_AUTHOR_TEXT_CHANGE_DURATION)
        {
            mStatusSecondsPassed = 0.0f;

            string questionAuthorString = string.Empty;

            if (mTextQuestionAuthor.text == mCurrentQuestionAuthorName)
                questionAuthorString = mCurrentQuestionCenterName;
            else
                questionAuthorString = mCurrentQuestionAuthorName;

            if (questionAuthorString != string.Empty && questionAuthorString != " ")
            {
                mTextQuestionAuthor.text = questionAuthorString;
            }
        }

        // Once a result is set, its overlay keeps growing and fading on every idle frame,
        // including the frames after a test-game choice or a timeout.
        if (mHitStatus > HitStatus.HIT_STATUS_NONE)
        {
            UpdateHitStatus();
        }

        bool isResponseRequestDetected = false;

        // mIsTimeOver makes this branch run only once per question. Later frames see it true and
        // skip it, and a timeout is checked before any click in the same frame.
        if (!mIsTimeOver && mImageTimerControl.IsTimeOver())
        {
            isResponseRequestDetected = true;

            SetHitStatus(HitStatus.HIT_STATUS_MISS);

            SoundManager.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_MISS_1, false);

            mIsTimeOver = true;

            mImageTimerControl.SetPaused(true, true);

            // A timeout is scored as a miss, with the timer's maximum seconds passed as both time
            // arguments.
            PlayerManager.GetInstance().AddScoreToCurrentPlayer(false, mImageTimerControl.GetSecondsMaximum(), mImageTimerControl.GetSecondsMaximum());
            
            // A timeout moves to the response panel after 1.0 s, with no suspense step. Invoke
            // finds the method by its name string, so renaming that method silently stops the
            // move.
            Invoke("RequestChangeStatusShortcutResponse", (SUSPENSE_AFTER_TIMEOUT_DURATION));
        }
        else if (selectedChoiceNumber > 0)
        {
            isResponseRequestDetected = true;

            // The timer is paused at the click, so GetSecondsUsed returns the time the answer
            // took.
            mImageTimerControl.SetPaused(true, true);
            float responseSecondsTaken = mImageTimerControl.GetSecondsUsed();

            // The correct and wrong branches differ only in the stored result. A normal game keeps
            // the result for the suspense reveal; a test game scores it at once.
            if (selectedChoiceNumber == mRightChoiceNumber)
            {
                mSuspenseSecondsPassed = 0.0f;
                mSuspenseHitStatus = HitStatus.HIT_STATUS_HIT;
                mSuspenseResponseSeconds = responseSecondsTaken;
                mSuspenseSelectedChoiceNumber = selectedChoiceNumber;

                // A test game scores immediately and never calls SetHitStatus for a chosen answer,
                // so no hit or miss overlay appears.
                if (mIsTestGame)
                {
                    mIsSuspenseEnabled = false;

                    PlayerManager.GetInstance().AddScoreToCurrentPlayer(true, mSuspenseResponseSeconds, mImageTimerControl.GetSecondsDurationWithoutExtraTime());
                }
                else
                {
                    mIsSuspenseEnabled = true;
                }

                SoundManager.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_CHOICE_1, false);
            }
            else
            {
                mSuspenseSecondsPassed = 0.0f;
                mSuspenseHitStatus = HitStatus.HIT_STATUS_MISS;
                mSuspenseResponseSeconds = responseSecondsTaken;
                mSuspenseSelectedChoiceNumber = selectedChoiceNumber;

                if (mIsTestGame)
                {
                    mIsSuspenseEnabled = false;

                    PlayerManager.GetInstance().AddScoreToCurrentPlayer(false, mSuspenseResponseSeconds, mImageTimerControl.GetSecondsDurationWithoutExtraTime());
                }
                else
                {
                    mIsSuspenseEnabled = true;
                }

                SoundManager.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_CHOICE_1, false);
            }
        }

        // After an answer or a timeout every choice is made non-interactable, so a second answer
        // cannot be taken before the panel changes.
        if (isResponseRequestDetected)
        {
            for (int choiceIndex = 0; choiceIndex < mButtonChoices.Count; ++choiceIndex)
            {
                mButtonChoices[choiceIndex].interactable = false;
            }

            // Without suspense (a test game or a timeout) the score label updates now. In a normal
            // game it waits for the reveal in UpdateStatusQuestionSuspense.
            if (!mIsSuspenseEnabled)
            {
                int currentPlayerScore = PlayerManager.GetInstance().GetCurrentPlayerScore();
                mTextQuestionScore.text = mIsTestGame ? " " : currentPlayerScore.ToString();

                // Skipped after a timeout, which has already scheduled its own delayed move;
                // otherwise a second response request would be queued.
                if (!mIsTimeOver) Invoke("RequestChangeStatusShortcutResponse", (mIsTestGame ? SUSPENSE_AFTER_CHOICE_TEST_DURATION : SUSPENSE_AFTER_CHOICE_NORMAL_DURATION));
            }
        }
    }

    /// <summary>
    /// <c>UpdateStatusQuestionSuspense</c> updates status <c>QUIZ_STATUS_QUESTION</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusQuestionSuspense()
    {
        // Runs instead of UpdateStatusQuestion while suspense is on. It counts unscaled seconds,
        // so a zero Time.timeScale does not stall it. After 1.75 s it reveals the stored result
        // once, scores it and schedules the response panel.
        mSuspenseSecondsPassed += Time.unscaledDeltaTime;
        
        if (mSuspenseSecondsPassed >= SUSPENSE_AFTER_CHOICE_NORMAL_DURATION)
        {
            if (mSuspenseHitStatus == HitStatus.HIT_STATUS_HIT)
            {
                SetHitStatus(HitStatus.HIT_STATUS_HIT);

                // On a hit, only the correct button changes to its validation colour.
                mButtonChoices[mRightChoiceNumber - 1].GetComponent<ButtonControl>().SetColourForCurrentValidationValue();

                SoundManager.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_HIT_1, false);

                PlayerManager.GetInstance().AddScoreToCurrentPlayer(true, mSuspenseResponseSeconds, mImageTimerControl.GetSecondsDurationWithoutExtraTime());
            }
            else if (mSuspenseHitStatus == HitStatus.HIT_STATUS_MISS)
            {
                SetHitStatus(HitStatus.HIT_STATUS_MISS);

                // On a miss, the chosen wrong button shows its miss colour first; the correct
                // button is revealed just after.
                mButtonChoices[mSuspenseSelectedChoiceNumber - 1].GetComponent<ButtonControl>().SetColourForCurrentValidationValue();

                SoundManager.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_MISS_1, false);

                PlayerManager.GetInstance().AddScoreToCurrentPlayer(false, mSuspenseResponseSeconds, mImageTimerControl.GetSecondsDurationWithoutExtraTime());

                mButtonChoices[mRightChoiceNumber - 1].GetComponent<ButtonControl>().SetSoundEnabled(false);
                // The correct button's onClick is invoked from code even though the buttons are
                // non-interactable, with sound turned off. Its click flag is then reset, so the
                // UpdateStatusQuestion frames that resume once suspense ends do not read it as a
                // new answer.
                mButtonChoices[mRightChoiceNumber - 1].onClick.Invoke();
                mButtonChoices[mRightChoiceNumber - 1].GetComponent<ButtonControl>().SetColourForCurrentValidationValue();
                mButtonChoices[mRightChoiceNumber - 1].GetComponent<ButtonControl>().SetSoundEnabled(false);
                mButtonChoices[mRightChoiceNumber - 1].GetComponent<ButtonControl>().ResetClickFlag();
            }

            int currentPlayerScore = PlayerManager.GetInstance().GetCurrentPlayerScore();
            mTextQuestionScore.text = mIsTestGame ? " " : currentPlayerScore.ToString();

            // The reveal moves to the response panel after 1.0 s, using the same Invoke name
            // string as the other delayed moves.
            Invoke("RequestChangeStatusShortcutResponse", (SUSPENSE_AFTER_TIMEOUT_DURATION));

            // Clearing suspense hands control back to UpdateStatusQuestion from the next frame.
            // There the buttons are already non-interactable, and mHitStatus keeps the overlay
            // animating until the response request arrives.
            mIsSuspenseEnabled = false;
            mSuspenseSecondsPassed   = 0.0f;
            mSuspenseHitStatus       = HitStatus.HIT_STATUS_NONE;
            mSuspenseResponseSeconds = 0.0f;
            mSuspenseSelectedChoiceNumber = 1;
        }
    }

    /// <summary>
    /// <c>UpdateStatusResponse</c> updates status <c>QUIZ_STATUS_RESPONSE</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusResponse()
    {
        // Only one flag is handled per frame, checked in the order Details, Continue, Exit.
        if (mButtonResponseDetails.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonResponseDetails.GetComponent<ButtonControl>().ResetClickFlag();
            RequestChangeStatus(QuizStatus.QUIZ_STATUS_DETAILS);            
        }
        else if (mButtonResponseContinue.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonResponseContinue.GetComponent<ButtonControl>().ResetClickFlag();

            // Questions left per player uses integer division of the questions after the current
            // one. For example, 5 left with 2 players gives 2 and continues; 1 left with 2 players
            // gives 0 and goes to review.
            int numberOfQuestionsLeft = QuestionGroupManager.GetInstance().GetNumberOfQuestionsLeftBesidesOfCurrent();
            int numberOfQuestionsLeftToEachPlayer = (numberOfQuestionsLeft / mNumberOfPlayers);
            RequestChangeStatus((numberOfQuestionsLeftToEachPlayer <= 0) ? QuizStatus.QUIZ_STATUS_REVIEW : GetQuestionOrTurnStatusDependingOnTheNumberOfPlayers());
        }
        else if (mButtonResponseExit.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonResponseExit.GetComponent<ButtonControl>().ResetClickFlag();
            RequestChangeStatus(QuizStatus.QUIZ_STATUS_EXIT);
        }
    }

    /// <summary>
    /// <c>UpdateStatusDetails</c> updates status <c>QUIZ_STATUS_DETAILS</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusDetails()
    {
        // fix scrollbar not updated image from previous game instance sometimes
        if (mIsDetailsScrollbarFitNeeded)
        {
            // Runs on the frame after SetUpDetailsScrollbar found that the text needed no
            // scrolling, and forces the handle back to full size.
            GameObject goScrollbarDetailsLongExplanation = GameObject.Find("ScrollbarDetailsLongExplanation");
            if (goScrollbarDetailsLongExplanation != null)
            {
                goScrollbarDetailsLongExplanation.GetComponent<Scrollbar>().size = 1.0f;
            }

            mIsDetailsScrollbarFitNeeded = false;
        }

        // Setup waits for the first idle Details frame, after the text set at the half-way point
        // has gone through the fade-in frames, so the cached line count reflects the new text.
        if (!mIsDetailsScrollbarUpdated)
        {
            SetUpDetailsScrollbar();

            mIsDetailsScrollbarUpdated = true;
        }

        if (mButtonDetailsContinue.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonDetailsContinue.GetComponent<ButtonControl>().ResetClickFlag();

            int numberOfQuestionsLeft = QuestionGroupManager.GetInstance().GetNumberOfQuestionsLeftBesidesOfCurrent();
            int numberOfQuestionsLeftToEachPlayer = (numberOfQuestionsLeft / mNumberOfPlayers);
            // Uses the same per-player rule as the response panel to choose between review and the
            // next question or turn.
            RequestChangeStatus((numberOfQuestionsLeftToEachPlayer <= 0) ? QuizStatus.QUIZ_STATUS_REVIEW : GetQuestionOrTurnStatusDependingOnTheNumberOfPlayers());
        }
        else if (mButtonDetailsExit.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonDetailsExit.GetComponent<ButtonControl>().ResetClickFlag();
            // The back button returns to the response panel. Its half-way point then resets the
            // long explanation placeholder.
            RequestChangeStatus(QuizStatus.QUIZ_STATUS_RESPONSE);
        }
    }

    /// <summary>
    /// <c>UpdateStatusReview</c> updates status <c>QUIZ_STATUS_REVIEW</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusReview()
    {
        // The branch order matches the review button setup in StartReviewElements. The
        // single-player normal case needs no branch, because that button loads the menu scene
        // itself.
        if (mNumberOfPlayers > 1)
        {
            if (mButtonReviewOK.GetComponent<ButtonControl>().IsClickFlagOn())
            {
                mButtonReviewOK.GetComponent<ButtonControl>().ResetClickFlag();
                
                // The current player is last when the player count minus the current index equals
                // 1. With 3 players, index 2 gives 1 and goes to the winner panel; index 0 or 1
                // gives another turn.
                bool isLastPlayer = (PlayerManager.GetInstance().GetNumberOfPlayers() - PlayerManager.GetInstance().GetCurrentPlayerIndex()) == 1;
                RequestChangeStatus(isLastPlayer ? QuizStatus.QUIZ_STATUS_WINNER : QuizStatus.QUIZ_STATUS_TURN);
            }
        }
        else if (mIsTestGame)
        {
            if (mButtonReviewOK.GetComponent<ButtonControl>().IsClickFlagOn())
            {
                mButtonReviewOK.GetComponent<ButtonControl>().ResetClickFlag();
                // A finished test goes to the exit panel, which is relabelled when entered from
                // review.
                RequestChangeStatus(QuizStatus.QUIZ_STATUS_EXIT);
            }
        }
        else if (NetClientManager.GetInstance().IsLoggedIn())
        {
            if (mButtonReviewOK.GetComponent<ButtonControl>().IsClickFlagOn())
            {
                mButtonReviewOK.GetComponent<ButtonControl>().ResetClickFlag();
                RequestChangeStatus(QuizStatus.QUIZ_STATUS_RANKING);
            }
        }
    }

    /// <summary>
    /// <c>UpdateStatusRanking</c> updates status <c>QUIZ_STATUS_RANKING</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusRanking()
    {
        // The count grows only while the ranking panel is idle. Every 16 s it sends a new
        // leaderboard request, and UpdateNet handles the reply.
        mRefreshSecondsPassed += Time.unscaledDeltaTime;
        if (mRefreshSecondsPassed >= 16.0f)
        {
            NetClientManager.GetInstance().Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, PlayerManager.GetInstance().GetCurrentGameName());
            mRefreshSecondsPassed = 0;
        }

        if (mButtonRankingOK.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            mButtonRankingOK.GetComponent<ButtonControl>().ResetClickFlag();
            RequestChangeStatus(QuizStatus.QUIZ_STATUS_EXIT);
        }

        // The leaderboard display is updated on every idle ranking frame, whether or not a reply
        // has arrived.
        MenuRankingControl.UpdateLeaderboard(true);
    }

    /// <summary>
    /// <c>UpdateStatusWinner</c> updates status <c>QUIZ_STATUS_WINNER</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusWinner()
    {
    }

    /// <summary>
    /// <c>UpdateStatusExit</c> updates status <c>QUIZ_STATUS_EXIT</c> of each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatusExit()
    {
        // Only Cancel is read here. The exit OK and restart buttons are not polled by this class.
        if (mButtonExitCancel.GetComponent<ButtonControl>().IsClickFlagOn())
        {
            // reset flag because the same button might have been enabled and selected on a another panel before entering here
            mButtonExitCancel.GetComponent<ButtonControl>().ResetClickFlag();
            
            // The OK label reads "accept" only when exit was entered from the end of a test or
            // logged-in game. That tells Cancel which panel to go back to.
            if (mIsTestGame)
            {
                RequestChangeStatus((mButtonExitOK.GetComponentInChildren<Text>().text == TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT)) ? QuizStatus.QUIZ_STATUS_REVIEW : QuizStatus.QUIZ_STATUS_RESPONSE);
            }
            else if (NetClientManager.GetInstance().IsLoggedIn())
            {
                RequestChangeStatus((mButtonExitOK.GetComponentInChildren<Text>().text == TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT)) ? QuizStatus.QUIZ_STATUS_RANKING : QuizStatus.QUIZ_STATUS_RESPONSE);
            }
            else
            {
                RequestChangeStatus(QuizStatus.QUIZ_STATUS_RESPONSE);
            }
        }
    }

    /// <summary>
    /// <c>UpdateChangeStatus</c> animates each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateChangeStatus()
    {
        // In the first half, the current panel's alpha drops by mTransitionVelocityFactor times
        // the unscaled delta each frame, clamped at its inactive alpha. At factor 1 and 60 frames
        // per second that is about 0.0167 per frame, reaching 0 after about 60 frames. The second
        // half raises the target panel's alpha to 1 the same way.
        float targetAlpha = 0.0f;
        float inactiveAlpha = 0.0f;

        if (mIsTransitionFirstHalf)
        {
            // On the very first transition there is no panel to fade out, so the half-way work
            // runs at once. The idle timer is not reset on this path.
            if (mCurrentQuizStatus == QuizStatus.QUIZ_STATUS_NONE)
            {
                mIsTransitionFirstHalf = false;
                
                // HalfTransitionCallback fills the new panel's content while both panels are
                // transparent.
                HalfTransitionCallback();

                return;
            }

            targetAlpha = mCanvasGroups[((int)mCurrentQuizStatus)].alpha;

            inactiveAlpha = mCanvasInactiveOpacity[((int)mCurrentQuizStatus)];

            targetAlpha -= (mTransitionVelocityFactor) * Time.unscaledDeltaTime;
            targetAlpha = Mathf.Clamp(targetAlpha, inactiveAlpha, 1.0f);
            mCanvasGroups[((int)mCurrentQuizStatus)].alpha = targetAlpha;

            // Reaching the inactive alpha ends the first half. The idle timer restarts here, so
            // the new panel's delays count from this point.
            if (targetAlpha <= inactiveAlpha)
            {
                mIsTransitionFirstHalf = false;

                HalfTransitionCallback();

                mStatusSecondsPassed = 0.0f;
            }
        }
        else
        {
            targetAlpha = mCanvasGroups[((int)mTargetQuizStatus)].alpha;

            inactiveAlpha = mCanvasInactiveOpacity[((int)mTargetQuizStatus)];
            
            targetAlpha += (mTransitionVelocityFactor) * Time.unscaledDeltaTime;
            targetAlpha = Mathf.Clamp(targetAlpha, inactiveAlpha, 1.0f);
            mCanvasGroups[((int)mTargetQuizStatus)].alpha = targetAlpha;

            // At full alpha the target becomes current and takes input again. Setting the target
            // back to NONE returns UpdateStatus to running handlers.
            if (targetAlpha >= 1.0f)
            {
                mIsTransitionFirstHalf = true;

                mCanvasGroups[((int)mTargetQuizStatus)].interactable = true;
                mCanvasGroups[((int)mTargetQuizStatus)].blocksRaycasts = true;
                
                mCurrentQuizStatus = mTargetQuizStatus;
                mTargetQuizStatus = QuizStatus.QUIZ_STATUS_NONE;

                StatusChangedCallback();
            }
        }
    }

    /// <summary>
    /// <c>UpdateStatus</c> animates each Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateStatus()
    {
        // While a transition runs no handler polls and the idle timer does not advance, so delays
        // such as the credit swap measure only idle time.
        if (mTargetQuizStatus == QuizStatus.QUIZ_STATUS_NONE)
        {
            switch (mCurrentQuizStatus)
            {
                case QuizStatus.QUIZ_STATUS_LAUNCH:
                    UpdateStatusLaunch();
                    break;

                case QuizStatus.QUIZ_STATUS_TURN:
                    UpdateStatusTurn();
                    break;

                case QuizStatus.QUIZ_STATUS_QUESTION:
                    // The question panel has two modes: normal polling of choices and the timer,
                    // or the suspense countdown before a reveal.
                    if (mIsSuspenseEnabled)
                    {
                        UpdateStatusQuestionSuspense();
                    }
                    else
                    {
                        UpdateStatusQuestion();
                    }
                    break;

                case QuizStatus.QUIZ_STATUS_RESPONSE:
                    UpdateStatusResponse();
                    break;

                case QuizStatus.QUIZ_STATUS_DETAILS:
                    UpdateStatusDetails();
                    break;

                case QuizStatus.QUIZ_STATUS_REVIEW:
                    UpdateStatusReview();
                    break;

                case QuizStatus.QUIZ_STATUS_RANKING:
                    UpdateStatusRanking();
                    break;

                case QuizStatus.QUIZ_STATUS_WINNER:
                    UpdateStatusWinner();
                    break;

                case QuizStatus.QUIZ_STATUS_EXIT:
                    UpdateStatusExit();
                    break;
            }
            
            // The idle timer advances after the handler has run, by unscaled seconds.
            mStatusSecondsPassed += Time.unscaledDeltaTime;
        }
        else
        {
            UpdateChangeStatus();
        }
    }
    
    /// <summary>
    /// <c>RequestChangeStatus</c> changes current application status immediately and call status changed callback method after the animation.
    /// </summary>
    /// <param name="quizStatus">Final status. See <c>QuizStatus</c> for enum options.</param>
    /// <returns>No return value.</returns>
    private void RequestChangeStatus(QuizStatus quizStatus)
    {
        // Only records the target and blocks input on both panels; the fades run in later Update
        // frames. A second call during a transition overwrites the target and restarts from the
        // fade-out of mCurrentQuizStatus.
        mIsTransitionFirstHalf = true;
        mTargetQuizStatus = quizStatus;

        if (mCurrentQuizStatus != QuizStatus.QUIZ_STATUS_NONE)
        {
            mCanvasGroups[((int)mCurrentQuizStatus)].interactable = false;
            mCanvasGroups[((int)mCurrentQuizStatus)].blocksRaycasts = false;
        }

        // The target is blocked too, so its buttons stay off until the fade-in finishes and
        // StatusChangedCallback enables them.
        mCanvasGroups[((int)mTargetQuizStatus)].interactable = false;
        mCanvasGroups[((int)mTargetQuizStatus)].blocksRaycasts = false;
    }

    /// <summary>
    /// <c>BeforeStatusChangedCallback</c> updates data once per state, before all graphics are displayed.
    /// </summary>
    /// <returns>No return value.</returns>
    private void BeforeStatusChangedCallback()
    {
        // Runs at the half-way point, before content is filled, so the question index and current
        // player already point to the new ones when HalfTransitionCallback reads them.
        if (mTargetQuizStatus == QuizStatus.QUIZ_STATUS_QUESTION)
        {
            if (mIsFirstQuestionDone)
            {
                QuestionGroupManager.GetInstance().AdvanceQuestionIndex();
            }
            else
            {
                mIsFirstQuestionDone = true;
            }
        }
        else if (mTargetQuizStatus == QuizStatus.QUIZ_STATUS_TURN && mCurrentQuizStatus != QuizStatus.QUIZ_STATUS_LAUNCH)
        {
            // The player advances on every entry to the turn panel except the one straight from
            // launch, where the starting player keeps the turn.
            PlayerManager.GetInstance().AdvancePlayer();
        }

        // Applies on every transition except entering Details from another panel, so leaving
        // Details always puts the 400-asterisk placeholder back and moves the text off to y 10000.
        if (mCurrentQuizStatus == QuizStatus.QUIZ_STATUS_DETAILS || mTargetQuizStatus != QuizStatus.QUIZ_STATUS_DETAILS)
        {
            int NUMBER_OF_ASTERISKS = 400; // longest required multiline text I've found
            char[] aAsterisks = new char[NUMBER_OF_ASTERISKS];
            for (int charIndex = 0; charIndex < NUMBER_OF_ASTERISKS; ++charIndex)
                aAsterisks[charIndex] = '*';

            mTextDetailsLongExplanation.text = new string(aAsterisks);

            mTextDetailsLongExplanation.transform.localScale.Set(mTextDetailsLongExplanation.transform.localScale.x, 100.0f, mTextDetailsLongExplanation.transform.localScale.z);
            mTextDetailsLongExplanation.transform.localPosition = new Vector3(mTextDetailsLongExplanation.transform.localPosition.x, 10000, mTextDetailsLongExplanation.transform.localPosition.z);
        }
    }

    /// <summary>
    /// <c>StatusChangedCallback</c> sets up final state's state and disable any NavigationManager cursor until next custom selectable named is set elsewhere.
    /// </summary>
    /// <returns>No return value.</returns>
    private void StatusChangedCallback()
    {
        // Runs once the new panel is fully shown and turns on the individual controls that the
        // panel's handler reads. The sliders are set non-interactable, so the animated bars cannot
        // be dragged.
        switch (mCurrentQuizStatus)
        {
            case QuizStatus.QUIZ_STATUS_LAUNCH:
                mButtonLaunchOK.interactable = true;
                mButtonLaunchCancel.interactable = true;
                break;

            case QuizStatus.QUIZ_STATUS_TURN:
                mButtonTurnOK.interactable = true;
                break;

            case QuizStatus.QUIZ_STATUS_QUESTION:
                // The timer starts only once the question panel is fully visible, so fade time is
                // not counted as answer time.
                mImageTimerControl.SetPaused(false, true);

                for (int choiceIndex = 0; choiceIndex < mButtonChoices.Count; ++choiceIndex)
                {
                    mButtonChoices[choiceIndex].interactable = true;
                }
                break;

            case QuizStatus.QUIZ_STATUS_RESPONSE:
                mButtonResponseDetails.interactable = true;
                mButtonResponseContinue.interactable = true;
                mButtonResponseExit.interactable = true;
                break;

            case QuizStatus.QUIZ_STATUS_DETAILS:
                mButtonDetailsContinue.interactable = true;
                mButtonDetailsExit.interactable = true;
                break;

            case QuizStatus.QUIZ_STATUS_RANKING:
                mButtonRankingOK.interactable = true;
                break;

            case QuizStatus.QUIZ_STATUS_WINNER:
                mButtonWinnerOK.interactable = true;
                // The winner bar is display only; its Slider is set non-interactable.
                mSliderWinnerScore.GetComponent<Slider>().interactable = false;
                break;

            case QuizStatus.QUIZ_STATUS_REVIEW:
                mButtonReviewOK.interactable = true;
                mSliderReviewHitPercentage.GetComponent<Slider>().interactable = false;
                mSliderReviewAnswerTime.GetComponent<Slider>().interactable = false;
                break;

            case QuizStatus.QUIZ_STATUS_EXIT:
                mButtonExitOK.interactable = true;
                mButtonExitCancel.interactable = true;
                mButtonExitRestart.interactable = true;
                break;
        }
    }

    /// <summary>
    /// <c>HalfTransitionCallback</c> updates via half of animation time each current Unity Editor state.
    /// </summary>
    /// <returns>No return value.</returns>
    private void HalfTransitionCallback()
    {
        // Order matters here. BeforeStatusChangedCallback first advances the question or player.
        // Navigation is then cancelled and the target panel filled, and CustomPlayerTag runs last
        // for the same target.
        BeforeStatusChangedCallback();

        SingletonMonoBehaviour<NavigationManager>.GetInstance().CancelCurrentStatus();
        
        GameObject goUsedSelectableStartButton = null;

        switch (mTargetQuizStatus)
        {
            case QuizStatus.QUIZ_STATUS_LAUNCH:
                goUsedSelectableStartButton = mButtonLaunchOK.gameObject;

                // The panel's default button becomes the starting selectable. Fire3 to Fire6 are
                // mapped to nothing outside the question panel.
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                break;

            case QuizStatus.QUIZ_STATUS_TURN:
                {
                // With several players the badge shows the player initial text followed by the
                // one-based player number; for a single player it stays blank.
                string playerString = " ";
                if (mNumberOfPlayers > 1)
                {
                    int playerNumber = PlayerManager.GetInstance().GetCurrentPlayerIndex() + 1;
                    playerString = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_PLAYER_INITIAL) + playerNumber.ToString();
                }
                mImageTurnPlayer.transform.GetChild(0).GetComponent<Text>().text = playerString;

                goUsedSelectableStartButton = mButtonTurnOK.gameObject;

                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                }
                break;

            case QuizStatus.QUIZ_STATUS_QUESTION:
                {
                    // Per-question reset: the result is cleared, the timer restarted, the spinner
                    // reset, and both overlays hidden at scale 3, the starting point
                    // UpdateHitStatus grows them from.
                    mHitStatus = HitStatus.HIT_STATUS_NONE;

                    mIsTimeOver = false;

                    mImageTimerControl.ResetTime();
                    mImageTimerControl.transform.GetChild(0).gameObject.GetComponent<AnimationSpinning>().ResetTransformAndSecondsPassed();

                    Color hitColor = mImageHit.GetComponent<Image>().color;
                    hitColor.a = 0.0f;
                    mImageHit.GetComponent<Image>().color = hitColor;

                    Color missColor = mImageMiss.GetComponent<Image>().color;
                    missColor.a = 0.0f;
                    mImageMiss.GetComponent<Image>().color = missColor;

                    Color playerColor = mImagePlayer.GetComponent<Image>().color;
                    // The question panel's player badge is visible only with more than one player.
                    playerColor.a = (mNumberOfPlayers > 1) ? 1.0f : 0.0f;
                    mImagePlayer.GetComponent<Image>().color = playerColor;

                    string playerString = " ";
                    if (mNumberOfPlayers > 1)
                    {
                        int playerNumber = PlayerManager.GetInstance().GetCurrentPlayerIndex() + 1;
                        playerString = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_PLAYER_INITIAL) + playerNumber.ToString();
                    }
                    mImagePlayer.transform.GetChild(0).GetComponent<Text>().text = playerString;

                    float SIZE = 3.0f;
                    mImageHit.GetComponent<RectTransform>().localScale = new Vector3(SIZE, SIZE, SIZE);
                    mImageMiss.GetComponent<RectTransform>().localScale = new Vector3(SIZE, SIZE, SIZE);

                    Question questionToDraw = QuestionGroupManager.GetInstance().GetCurrentQuestion();
                    
                    GameObject goImageQuestionPicture = GameObject.Find("ImageQuestionPicture");
                    if (goImageQuestionPicture != null)
                    {
                        // The file extension is cut at the last dot, so "q12.png" becomes "q12",
                        // the form Resources.Load expects. A name with no dot logs an error and
                        // uses QuestionDefault, and a sprite that fails to load also falls back to
                        // QuestionDefault.
                        string imageName = questionToDraw.GetImageName();
                        int dotSeparatorIndex = imageName.LastIndexOf(".");
                        if (dotSeparatorIndex >= 0)
                        {
                            imageName = imageName.Substring(0, dotSeparatorIndex);
                        }
                        else
                        {
                            Debug.LogError("File extension expected for image filename.");

                            imageName = "QuestionDefault";
                        }

                        Sprite newSprite = Resources.Load<Sprite>("Images/Questions/" + imageName);
                        if (newSprite != null)
                        {
                            goImageQuestionPicture.GetComponent<Image>().sprite = newSprite;
                        }
                        else
                        {
                            goImageQuestionPicture.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Questions/QuestionDefault");
                        }
                    }

                    int currentPlayerScore = PlayerManager.GetInstance().GetCurrentPlayerScore();
                    // The score label is blank in test and logged-in games.
                    mTextQuestionScore.text = (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn()) ? " " : currentPlayerScore.ToString();
                    mTextQuestion.text = questionToDraw.GetQuestion();

                    // Blank credits are stored as a single space. The label shows the author if
                    // there is one, otherwise the center, otherwise a space. The second block
                    // below ends with the same label.
                    if (questionToDraw.GetAuthor() == string.Empty || questionToDraw.GetAuthor() == " ")
                    {
                        mCurrentQuestionAuthorName = " ";
                    }
                    else
                    {
                        mCurrentQuestionAuthorName = questionToDraw.GetAuthor();
                    }
                    if (questionToDraw.GetCenter() == string.Empty || questionToDraw.GetCenter() == " ")
                    {
                        mCurrentQuestionCenterName = " ";
                    }
                    else
                    {
                        mCurrentQuestionCenterName = questionToDraw.GetCenter();
                    }
                    if (mCurrentQuestionAuthorName == string.Empty || mCurrentQuestionAuthorName == " ")
                    {
                        if (mCurrentQuestionCenterName != string.Empty && mCurrentQuestionCenterName != " ")
                            mTextQuestionAuthor.text = mCurrentQuestionCenterName;
                        else
                            mTextQuestionAuthor.text = mCurrentQuestionAuthorName;
                    }
                    else
                    {
                        mTextQuestionAuthor.text = mCurrentQuestionAuthorName;
                    }
                    if (mTextQuestionAuthor.text == string.Empty || mTextQuestionAuthor.text == " ")
                    {
                        if (mCurrentQuestionCenterName == string.Empty || mCurrentQuestionCenterName == " ")
                        {
                            if (mCurrentQuestionAuthorName != string.Empty && mCurrentQuestionAuthorName != " ")
                                mTextQuestionAuthor.text = mCurrentQuestionAuthorName;
                            else
                                mTextQuestionAuthor.text = mCurrentQuestionCenterName;
                        }
                        else
                        {
                            mTextQuestionAuthor.text = mCurrentQuestionCenterName;
                        }
                    }
                    // The correct choice is stored one-based. A right-choice index of 2 makes
                    // choice 3 correct, so mButtonChoices[2] is marked HIT and the other buttons
                    // MISS.
                    mRightChoiceNumber = 1 + questionToDraw.GetRightChoiceIndex();
                    for (int choiceIndex = 0; choiceIndex < mButtonChoices.Count; ++choiceIndex)
                    {
                        mButtonChoices[choiceIndex].GetComponent<ButtonControl>().ResetColour();
                        mButtonChoices[choiceIndex].GetComponent<ButtonControl>().SetValidationValue(((mRightChoiceNumber - 1) == choiceIndex) ? ButtonControl.ValidationValue.VALIDATION_VALUE_HIT : ButtonControl.ValidationValue.VALIDATION_VALUE_MISS);

                        // Answer text is read by button index, so each button shows GetAnswer for
                        // its own position.
                        mButtonChoices[choiceIndex].GetComponentInChildren<Text>().text = questionToDraw.GetAnswer(choiceIndex);
                    }

                    goUsedSelectableStartButton = mButtonChoices[0].gameObject;

                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                    // Only on the question panel are Fire3 to Fire6 mapped to ButtonChoice1 to
                    // ButtonChoice4.
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", "ButtonChoice1");
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", "ButtonChoice2");
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", "ButtonChoice3");
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", "ButtonChoice4");
                }
                break;

            case QuizStatus.QUIZ_STATUS_RESPONSE:
                {
                    // The title shows questions left per player, using the same integer division
                    // as the Continue handler.
                    int numberOfQuestionsLeft = QuestionGroupManager.GetInstance().GetNumberOfQuestionsLeftBesidesOfCurrent();
                    int numberOfQuestionsLeftToEachPlayer = (numberOfQuestionsLeft / mNumberOfPlayers);
                    mTextResponseTitle.text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_QUESTIONS_LEFT) + ": " + numberOfQuestionsLeftToEachPlayer;

                    int currentPlayerScore = PlayerManager.GetInstance().GetCurrentPlayerScore();
                    mTextResponseScore.text = mIsTestGame ? " " : currentPlayerScore.ToString();

                    Question questionToDraw = QuestionGroupManager.GetInstance().GetCurrentQuestion();
                    // Question and short explanation are blank in test games, and in logged-in
                    // games while questions remain. A logged-in game therefore shows them only on
                    // its last response.
                    mTextResponseQuestion.text = (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn() && numberOfQuestionsLeftToEachPlayer > 0) ? " " : questionToDraw.GetQuestion();
                    mTextResponseShortExplanation.text = (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn() && numberOfQuestionsLeftToEachPlayer > 0) ? " " : questionToDraw.GetShortExplanation();

                    // Details is offered only outside test games, only after the last question in
                    // a logged-in game, and only when the long explanation has at least
                    // LONG_EXPLANATION_MINIMUM_LENGTH characters.
                    bool isButtonAllowedToBeActive = !mIsTestGame && (!NetClientManager.GetInstance().IsLoggedIn() || numberOfQuestionsLeftToEachPlayer <= 0) && !(questionToDraw.GetLongExplanation().Length < LONG_EXPLANATION_MINIMUM_LENGTH);
                    mButtonResponseDetails.interactable = isButtonAllowedToBeActive;
                    mButtonResponseDetails.enabled = isButtonAllowedToBeActive;
                    mButtonResponseDetails.gameObject.SetActive(isButtonAllowedToBeActive);

                    Color continueButtonTextColour = mButtonResponseContinue.GetComponentInChildren<Text>().color;

                    // Exit is shown only while the raw count of later questions is above 0. The
                    // Continue label's colour is copied onto the Exit label, with alpha 0 when no
                    // questions remain.
                    mButtonResponseExit.interactable = numberOfQuestionsLeft > 0;
                    mButtonResponseExit.enabled = numberOfQuestionsLeft > 0;
                    mButtonResponseExit.gameObject.SetActive(numberOfQuestionsLeft > 0);
                    continueButtonTextColour.a = (numberOfQuestionsLeft > 0) ? continueButtonTextColour.a : 0.0f;
                    mButtonResponseExit.GetComponentInChildren<Text>(true).color = continueButtonTextColour;

                    goUsedSelectableStartButton = mButtonResponseContinue.gameObject;

                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                }
                break;

            case QuizStatus.QUIZ_STATUS_DETAILS:
                {
                    int currentPlayerScore = PlayerManager.GetInstance().GetCurrentPlayerScore();
                    mTextDetailsScore.text = (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn()) ? " " : currentPlayerScore.ToString();

                    Question questionToDraw = QuestionGroupManager.GetInstance().GetCurrentQuestion();
                    mTextDetailsQuestion.text = questionToDraw.GetQuestion();
                    // The real long explanation replaces the placeholder. Clearing both flags
                    // makes UpdateStatusDetails set up the scrollbar on its first idle frame.
                    mTextDetailsLongExplanation.text = questionToDraw.GetLongExplanation();
                    mIsDetailsScrollbarUpdated = false;
                    mIsDetailsScrollbarFitNeeded = false;

                    goUsedSelectableStartButton = mButtonDetailsContinue.gameObject;

                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                }
                break;

            case QuizStatus.QUIZ_STATUS_REVIEW:
                {
                    int currentPlayerScore = PlayerManager.GetInstance().GetCurrentPlayerScore();
                    // The review score is always shown, even in test games.
                    mTextReviewScore.text = currentPlayerScore.ToString();

                    bool isRankIncreased = false;
                    string starsString = string.Empty;
                    if (!mIsTestGame && mNumberOfPlayers == 1)
                    {
                        // Rank points are added only in single-player normal games. The stars
                        // string gets one star per local rank read after the increase, so rank 3
                        // gives three stars.
                        isRankIncreased = IS_RANK_INCREASE_ENABLED_FOR_TEST || ScoreManager.GetInstance().IncreaseRankPointsAndGetIsRankIncreased(currentPlayerScore);
                        for (int starIndex = 0; starIndex < ScoreManager.GetInstance().GetLocalRank(); ++starIndex)
                            starsString += "★";
                    }

                    if (mIsTestGame)
                    {
                        mTextReviewRankIncreased.text = " ";
                        // A test review shows the test name and the version text instead of rank
                        // information.
                        mTextReviewPointsNextRank.text = "« " + QuestionGroupManager.GetInstance().GetCurrentTestName() + " »\n" + TextManager.GetInstance().GetVersionTextID();
                    }
                    else
                    {
                        mTextReviewRankIncreased.text = isRankIncreased ? TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_LEVEL_UP) + "\n" + starsString : " ";
                        // Points to the next rank are hidden after a level-up and in multiplayer
                        // games.
                        mTextReviewPointsNextRank.text = (isRankIncreased || mNumberOfPlayers > 1) ? " " : TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_POINTS_TO_NEXT_LEVEL) + "\n" + ScoreManager.GetInstance().GetPointsToNextRank();
                    }

                    // A code is shown only after a rank increase to a rank above 4. Rank 5 gives
                    // index 3, and 3 % 3 = 0 picks ACCESS_CODE_1; rank 6 picks ACCESS_CODE_2, and
                    // rank 7 picks ACCESS_CODE_3.
                    if (isRankIncreased && ScoreManager.GetInstance().GetLocalRank() > 4)
                    {
                        int localRank = ScoreManager.GetInstance().GetLocalRank();
                        int codeIndex = localRank - 2;
                        string[] codes = { MenuTestControl.ACCESS_CODE_1, MenuTestControl.ACCESS_CODE_2, MenuTestControl.ACCESS_CODE_3 };
                        mTextReviewSecretCode.text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_SECRET_CODE) + "\n« " + codes[codeIndex % 3] + " »";
                    }
                    else
                    {
                        mTextReviewSecretCode.text = " ";
                    }

                    // Rank status is saved on every review, including test and multiplayer games.
                    ScoreManager.GetInstance().SaveRankStatus();

                    // Every object tagged Canvas that has a RankControl is told to refresh, so
                    // rank displays in the scene show the updated rank.
                    GameObject[] canvases = GameObject.FindGameObjectsWithTag("Canvas");
                    foreach (GameObject canvasToUpdateRank in canvases)
                    {
                        if (canvasToUpdateRank.GetComponent<RankControl>() != null)
                        {
                            canvasToUpdateRank.GetComponent<RankControl>().UpdateData();
                        }
                    }
                 
                    // The hit-rate bar's target fraction is the hit rate itself, with a multiplier
                    // of 100 and a " %" suffix for its label.
                    float hitRate = PlayerManager.GetInstance().GetCurrentPlayerHitRate();
                    mSliderReviewHitPercentage.mCycleSeconds = 3.00f;
                    mSliderReviewHitPercentage.mValueSuffix = " %";
                    mSliderReviewHitPercentage.mValueMultiplier = 100.0f;
                    mSliderReviewHitPercentage.mValueDecimals = 1;
                    mSliderReviewHitPercentage.ResetTimeAndValue();
                    mSliderReviewHitPercentage.SetMaximumValue(hitRate);

                    float responseSeconds = PlayerManager.GetInstance().GetCurrentPlayerAverageResponseTime();
                    mSliderReviewAnswerTime.mCycleSeconds = 3.00f;
                    string secondsTextValueString = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_SECONDS);
                    mSliderReviewAnswerTime.mValueSuffix = " " + secondsTextValueString;
                    mSliderReviewAnswerTime.mValueMultiplier = mImageTimerControl.GetSecondsMaximum();
                    mSliderReviewAnswerTime.mValueDecimals = 1;
                    mSliderReviewAnswerTime.ResetTimeAndValue();
                    // The average answer time is divided by the timer maximum to get the bar
                    // fraction, and mValueMultiplier scales it back for the label. For example, 6
                    // s against a 20 s maximum gives 0.3, and 0.3 times 20 shows 6.0.
                    mSliderReviewAnswerTime.SetMaximumValue(responseSeconds / mImageTimerControl.GetSecondsMaximum());

                    goUsedSelectableStartButton = mButtonReviewOK.gameObject;

                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                }
                break;

            case QuizStatus.QUIZ_STATUS_RANKING:
                // The leaderboard is cleared and requested again on each entry, and UpdateNet
                // rebuilds it when the reply arrives.
                MenuRankingControl.CleanLeaderboard(true);
                NetClientManager.GetInstance().Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, PlayerManager.GetInstance().GetCurrentGameName());

                if (mButtonRankingOK != null)
                {
                    // The flag is always true, so the OK button is shown and the wait text stays
                    // blank.
                    bool isRankingOKbuttonAllowed = true;
                    mButtonRankingOK.interactable = isRankingOKbuttonAllowed;
                    mButtonRankingOK.enabled = isRankingOKbuttonAllowed;
                    mButtonRankingOK.gameObject.SetActive(isRankingOKbuttonAllowed);
                    mTextRankingWait.text = isRankingOKbuttonAllowed ? " " : TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_WAITING_REST_PLAYERS);

                    goUsedSelectableStartButton = mButtonRankingOK.gameObject;

                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                }
                break;

            case QuizStatus.QUIZ_STATUS_WINNER:
                {
                    int highestScore = PlayerManager.GetInstance().GetHighestScoreFromPlayers();
                    mSliderWinnerScore.mCycleSeconds = 4.00f;
                    mSliderWinnerScore.mValueSuffix = " ";
                    mSliderWinnerScore.mValueMultiplier = highestScore;
                    mSliderWinnerScore.mValueDecimals = 0;
                    mSliderWinnerScore.ResetTimeAndValue();
                    // The bar always fills to 1.0, and the multiplier is the highest score, so a
                    // full bar shows that score with no decimals.
                    mSliderWinnerScore.SetMaximumValue(1.0f);

                    string playerString = " ";
                    if (mNumberOfPlayers > 1)
                    {
                        // The winner label uses GetHighestScorePlayerIndex plus one, so index 0
                        // shows player number 1.
                        int playerNumber = PlayerManager.GetInstance().GetHighestScorePlayerIndex() + 1;
                        playerString = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_PLAYER_INITIAL) + playerNumber.ToString();
                    }
                    mImageWinnerPlayer.transform.GetChild(0).GetComponent<Text>().text = playerString;

                    goUsedSelectableStartButton = mButtonWinnerOK.gameObject;

                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                    SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                }
                break;

            case QuizStatus.QUIZ_STATUS_EXIT:
                // Only an exit from the end of a test (its review) or of a logged-in game (its
                // ranking) relabels the panel as finish-test. UpdateStatusExit uses the "accept"
                // label to pick where Cancel goes back to.
                if (mCurrentQuizStatus == QuizStatus.QUIZ_STATUS_REVIEW || mCurrentQuizStatus == QuizStatus.QUIZ_STATUS_RANKING)
                {
                    if (mIsTestGame || NetClientManager.GetInstance().IsLoggedIn())
                    {
                        GameObject goTextExitTitle = GameObject.Find("TextExitTitle");
                        if (goTextExitTitle != null)
                        {
                            goTextExitTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_FINISH_TEST);
                        }
                        mButtonExitOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT);
                        mButtonExitCancel.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_BACK);
                    }
                }
                
                // Cancel is the starting selectable, so the default action on this panel leaves
                // the game running.
                goUsedSelectableStartButton = mButtonExitCancel.gameObject;

                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetStartSelectableNameInCurrentScene((goUsedSelectableStartButton != null) ? goUsedSelectableStartButton.name : string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire3", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire4", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire5", string.Empty);
                SingletonMonoBehaviour<NavigationManager>.GetInstance().SetSelectableNameForChoiceButton("Fire6", string.Empty);
                break;
        }

        // The player tag matches the panel being entered and is set while the panel is still
        // transparent.
        CustomPlayerTag(mTargetQuizStatus);
    }

    /// <summary>
    /// <c>SetHitStatus</c> sets hit status with the <c>HitStatus</c> parameter.
    /// </summary>
    /// <param name="hitStatus">Status from 0 (<c>HIT_STATUS_HIT</c>) to 1 (<c>HIT_STATUS_MISS</c>).</param>
    /// <returns>No return value.</returns>
    private void SetHitStatus(HitStatus hitStatus)
    {
        // Shows the overlay that matches the result at full alpha. NONE changes the stored value
        // but shows nothing.
        mHitStatus = hitStatus;
        
        if (mHitStatus == HitStatus.HIT_STATUS_HIT)
        {
            Color hitColor = mImageHit.GetComponent<Image>().color;
            hitColor.a = 1.0f;
            mImageHit.GetComponent<Image>().color = hitColor;
        }
        else if (mHitStatus == HitStatus.HIT_STATUS_MISS)
        {
            Color missColor = mImageMiss.GetComponent<Image>().color;
            missColor.a = 1.0f;
            mImageMiss.GetComponent<Image>().color = missColor;
        }
    }

    /// <summary>
    /// <c>UpdateHitStatus</c> updates hit status animation every frame.
    /// </summary>
    /// <returns>No return value.</returns>
    private void UpdateHitStatus()
    {
        // Each frame the active overlay grows by 3 per unscaled second and fades by 1 per second.
        // Starting from scale 3 and alpha 1, it is at scale 4.5 and alpha 0.5 after 0.5 s. It is
        // fully transparent after 1 s but keeps growing while mHitStatus stays set.
        float scaleX = 1.0f;
        float scaleY = 1.0f;
        float scaleZ = 1.0f;
        float scaleFactor = 3.0f * Time.unscaledDeltaTime;
        float alphaFactor = 1.0f * Time.unscaledDeltaTime;

        if (mHitStatus == HitStatus.HIT_STATUS_HIT)
        {
            scaleX = mImageHit.GetComponent<RectTransform>().localScale.x + scaleFactor;
            scaleY = mImageHit.GetComponent<RectTransform>().localScale.y + scaleFactor;
            scaleZ = mImageHit.GetComponent<RectTransform>().localScale.z + scaleFactor;
            mImageHit.GetComponent<RectTransform>().localScale = new Vector3(scaleX, scaleY, scaleZ);
            
            Color hitColor = mImageHit.GetComponent<Image>().color;
            float alphaForHit = hitColor.a - alphaFactor;
            alphaForHit = Mathf.Clamp(alphaForHit, 0.0f, 1.0f);
            hitColor.a = alphaForHit;
            mImageHit.GetComponent<Image>().color = hitColor;
        }
        else if (mHitStatus == HitStatus.HIT_STATUS_MISS)
        {
            scaleX = mImageMiss.GetComponent<RectTransform>().localScale.x + scaleFactor;
            scaleY = mImageMiss.GetComponent<RectTransform>().localScale.y + scaleFactor;
            scaleZ = mImageMiss.GetComponent<RectTransform>().localScale.z + scaleFactor;
            mImageMiss.GetComponent<RectTransform>().localScale = new Vector3(scaleX, scaleY, scaleZ);
            
            Color missColor = mImageMiss.GetComponent<Image>().color;
            float alphaForMiss = missColor.a - alphaFactor;
            alphaForMiss = Mathf.Clamp(alphaForMiss, 0.0f, 1.0f);
            missColor.a = alphaForMiss;
            mImageMiss.GetComponent<Image>().color = missColor;
        }
    }

    /// <summary>
    /// <c>GetQuestionOrTurnStatusDependingOnTheNumberOfPlayers</c> returns final movement state regarding the number of players.
    /// </summary>
    /// <returns><c>QuizStatus</c> enum state in conjuction with the number of players.</returns>
    private QuizStatus GetQuestionOrTurnStatusDependingOnTheNumberOfPlayers()
    {
        // Zero or one player goes straight to a question; two or more go to the turn panel first.
        return (mNumberOfPlayers <= 1) ? QuizStatus.QUIZ_STATUS_QUESTION : QuizStatus.QUIZ_STATUS_TURN;
    }
    
    /// <summary>
    /// <c>RequestChangeStatusShortcutResponse</c> requests change status to <c>QUIZ_STATUS_RESPONSE</c> and also serves as listener for <c>Invoke</c> methods with delay.
    /// </summary>
    /// <returns>No return value.</returns>
    private void RequestChangeStatusShortcutResponse()
    {
        // This is the target of the delayed Invoke calls, which name it as a string, so its name
        // must match those strings.
        RequestChangeStatus(QuizStatus.QUIZ_STATUS_RESPONSE);
    }

    /// <summary>
    /// <c>SetUpDetailsScrollbar</c> uses many tricks to polish Details scrollbar states.
    /// </summary>
    /// <returns>No return value.</returns>
    private void SetUpDetailsScrollbar()
    {
        bool isScrollbarNotRequired = false;

        GameObject goTextDetailsLongExplanation = GameObject.Find("TextDetailsLongExplanation");
        if (goTextDetailsLongExplanation != null)
        {
            // The line count comes from the text generator's cached layout. Text under 12 lines is
            // padded with newlines up to 12 and moved back to y 0; for example, 5 lines get 7
            // newlines.
            int textLineCount = goTextDetailsLongExplanation.GetComponent<Text>().cachedTextGenerator.lineCount;
            int lineToFill = 12 - textLineCount;
            if (lineToFill > 0)
            {
                isScrollbarNotRequired = true;
                
                for (int lineIndex = 0; lineIndex < lineToFill; ++lineIndex)
                    goTextDetailsLongExplanation.GetComponent<Text>().text += "\n";

                goTextDetailsLongExplanation.GetComponent<Text>().transform.localPosition = new Vector3(goTextDetailsLongExplanation.GetComponent<Text>().transform.localPosition.x, 0.0f, goTextDetailsLongExplanation.GetComponent<Text>().transform.localPosition.z);
            }
        }

        GameObject goScrollbarDetailsLongExplanation = GameObject.Find("ScrollbarDetailsLongExplanation");
        if (goScrollbarDetailsLongExplanation != null)
        {
            goScrollbarDetailsLongExplanation.GetComponent<Scrollbar>().direction = IS_SCROLLBAR_DIRECTION_INVERTED ? Scrollbar.Direction.TopToBottom : Scrollbar.Direction.BottomToTop;

            // Short text gets a full-size handle and numberOfSteps 0, which makes the scrollbar
            // continuous. Longer text keeps its current handle size and uses 11 steps, one fewer
            // than the 12-line threshold.
            goScrollbarDetailsLongExplanation.GetComponent<Scrollbar>().size = isScrollbarNotRequired ? 1.0f : goScrollbarDetailsLongExplanation.GetComponent<Scrollbar>().size;
            goScrollbarDetailsLongExplanation.GetComponent<Scrollbar>().numberOfSteps = isScrollbarNotRequired ? 0 : (12 - 1);
            // The scroll position is reset to the start on every setup.
            goScrollbarDetailsLongExplanation.GetComponent<Scrollbar>().value = IS_SCROLLBAR_DIRECTION_INVERTED ? 1.0f : 0.0f;
        }

        // Tells the next idle Details frame whether to force the handle size to 1 again.
        mIsDetailsScrollbarFitNeeded = isScrollbarNotRequired;
    }

    /// <summary>
    /// <c>CustomPlayerTag</c> customizes player tag by player name and player picture.
    /// </summary>
    /// <returns>No return value.</returns>
    public void CustomPlayerTag(QuizStatus quizStatus)
    {
        // Only the question, response, details and review panels have a player tag. Any other
        // status leaves playerTagImage null.
        Image playerTagImage = null;
        switch (quizStatus)
        {
            case QuizStatus.QUIZ_STATUS_QUESTION:
                playerTagImage = mImageQuestionPlayerTag;
                break;

            case QuizStatus.QUIZ_STATUS_RESPONSE:
                playerTagImage = mImageResponsePlayerTag;
                break;

            case QuizStatus.QUIZ_STATUS_DETAILS:
                playerTagImage = mImageDetailsPlayerTag;
                break;

            case QuizStatus.QUIZ_STATUS_REVIEW:
                playerTagImage = mImageReviewPlayerTag;
                break;

            case QuizStatus.QUIZ_STATUS_LAUNCH:
            case QuizStatus.QUIZ_STATUS_TURN:
            case QuizStatus.QUIZ_STATUS_RANKING:
            case QuizStatus.QUIZ_STATUS_WINNER:
            case QuizStatus.QUIZ_STATUS_EXIT:
            default:
                playerTagImage = null;
                break;
        }
        
        // When logged in, the tag is hidden and its label blanked. mTextPlayerRank stores that
        // label, or null for panels without a tag, and the Unity object check skips the blanking
        // when it is null.
        if (NetClientManager.GetInstance().IsLoggedIn())
        {
            mTextPlayerRank = playerTagImage != null ? playerTagImage.transform.GetChild(0).GetComponent<Text>() : null;

            if (playerTagImage != null)
            {
                Color playerTagColor = playerTagImage.color;
                playerTagColor.a = 0.0f;
                playerTagImage.color = playerTagColor;
            }

            if (mTextPlayerRank)
            {
                mTextPlayerRank.text = " ";
            }
        }
        else if (playerTagImage != null)
        {
            Color playerTagColor = playerTagImage.color;
            // When not logged in, the tag is visible only with several players and shows the
            // player initial text plus the one-based number; current index 1 shows 2.
            playerTagColor.a = (mNumberOfPlayers > 1) ? 1.0f : 0.0f;
            playerTagImage.color = playerTagColor;

            string playerString = " ";
            if (mNumberOfPlayers > 1)
            {
                int playerNumber = PlayerManager.GetInstance().GetCurrentPlayerIndex() + 1;
                playerString = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_QUIZ_PLAYER_INITIAL) + playerNumber.ToString();
            }
            playerTagImage.transform.GetChild(0).GetComponent<Text>().text = playerString;
        }
    }
}

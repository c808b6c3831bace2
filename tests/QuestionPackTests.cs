/*
 * Tests the question packs that QuestionGroupManager builds: level packs, fixed test packs, kid
 * mode, the test menu with its secret codes, and the challenge pack. Each fact starts from
 * TestWorld.ResetWithManagers. PlayPack walks the current pack by calling AdvanceQuestionIndex
 * until GetNumberOfQuestionsLeftBesidesOfCurrent reaches zero, and it collects GetCurrentQuestion
 * at each step. The menu facts build their scene objects by name through TestWorld and run one
 * frame so that the menu controls start. They then drive the menus by invoking button clicks or by
 * setting the dropdown value, and check the manager's state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Level = QuestionGroupManager.QuizLevel;
using Difficulty = Question.DifficultyLevel;

public class QuestionPackTests
{
    /// <summary>
    /// Fetched again on every call, so after TestWorld.Restart the test reaches whatever instance
    /// the singleton returns at that point.
    /// </summary>
    private static QuestionGroupManager Packs()
    {
        return Singleton<QuestionGroupManager>.GetInstance();
    }

    // Plays the current pack through, from its current question to the last one
    private static List<Question> PlayPack()
    {
        // The list starts with the current question, so it holds one more than the count of
        // questions left; a fresh pack with 9 left yields 10.
        List<Question> questions = new List<Question> { Packs().GetCurrentQuestion() };
        // The count is checked before advancing, so the last question is collected and the index
        // is never moved past it.
        while (Packs().GetNumberOfQuestionsLeftBesidesOfCurrent() > 0)
        {
            Packs().AdvanceQuestionIndex();
            questions.Add(Packs().GetCurrentQuestion());
        }
        return questions;
    }

    /// <summary>
    /// A kid pack must hold only primary-school questions and none of the adult subject.
    /// </summary>
    private static void AssertKidQuestions(List<Question> questions)
    {
        Assert.All(questions, q => Assert.Equal(Difficulty.DIFFICULTY_LEVEL_PRIMARY_SCHOOL, q.GetDifficultyLevel()));
        Assert.DoesNotContain(questions, q => q.GetSubject() == Question.Subject.SUBJECT_ADULTS);
    }

    /// <summary>
    /// One frame lets MenuMainControl start and find these objects by name; ImageKid is the
    /// button's first child, which the kid-mode test reads as child 0 for its sprite.
    /// </summary>
    private static Button MakeMainMenu()
    {
        GameObject buttonKid = TestWorld.Make("ButtonKid");
        buttonKid.AddComponent<Image>();
        Button button = buttonKid.AddComponent<Button>();
        buttonKid.AddComponent<ButtonControl>().mIsClickFlagUsed = true;
        TestWorld.Make<Image>("ImageKid", buttonKid);
        TestWorld.Make<MenuMainControl>("MenuMainControl");
        TestWorld.RunFrames(1);
        return button;
    }

    // Under an interactable CanvasGroup; the code buttons are egoist, so they work while OK is locked
    private static Dropdown MakeTestMenu()
    {
        GameObject canvas = TestWorld.Make("Canvas");
        canvas.AddComponent<CanvasGroup>();
        Dropdown dropdown = TestWorld.MakeWithText<Dropdown>("DropdownTestSelection", canvas);
        TestWorld.MakeButton("ButtonOK", canvas);
        TestWorld.MakeButton("ButtonCancel", canvas);
        // The code buttons are named ButtonCode0 to ButtonCode3, which is why TypeCode accepts
        // only the digits 1 to 4.
        for (int i = 0; i < 4; i++)
        {
            ButtonControl buttonCode = TestWorld.MakeButton("ButtonCode" + i, canvas).GetComponent<ButtonControl>();
            buttonCode.mIsClickFlagUsed = true;
            buttonCode.mIsEgoist = true;
        }
        // These texts sit at the root, outside the canvas.
        foreach (string name in new[] { "TextWarning", "TextScore", "TextSecretCode", "TextMenuTestTitle" })
        {
            TestWorld.Make<Text>(name);
        }
        TestWorld.Make<MenuTestControl>("MenuTestControl");
        TestWorld.RunFrames(1);
        return dropdown;
    }

    // Digit d is the code button d - 1; one press a frame
    private static void TypeCode(string code)
    {
        foreach (char digit in code)
        {
            // For example, '3' - '1' = 2 selects ButtonCode2.
            GameObject.Find("ButtonCode" + (digit - '1')).GetComponent<Button>().onClick.Invoke();
            // Each press gets its own frame, so the menu handles one press before the next
            // arrives.
            TestWorld.RunFrames(1);
        }
    }

    [Fact]
    public void EachLevelsPackHoldsItsDifficultiesWithShuffledAnswersAndPlaysToTheEnd()
    {
        TestWorld.ResetWithManagers();
        // A fixed seed makes the pack picks and answer shuffles the same on every run.
        Random.InitState(1);
        QuestionManager questionManager = Singleton<QuestionManager>.GetInstance();
        Dictionary<Question, string> rightAnswers = new Dictionary<Question, string>();
        // Answer 0 of each question is recorded before any pack is built, so it can be compared
        // with the answer found at the right-choice index after shuffling.
        for (int i = 0; i < questionManager.GetQuestionCount(); i++)
        {
            rightAnswers[questionManager.GetQuestion(i)] = questionManager.GetQuestion(i).GetAnswer(0);
        }
        // For each level, five questions come from the first difficulty and five from the second.
        Dictionary<Level, Difficulty[]> halves = new Dictionary<Level, Difficulty[]>
        {
            { Level.BRONZE, new[] { Difficulty.DIFFICULTY_LEVEL_EASY, Difficulty.DIFFICULTY_LEVEL_EASY } },
            { Level.SILVER, new[] { Difficulty.DIFFICULTY_LEVEL_EASY, Difficulty.DIFFICULTY_LEVEL_MEDIUM } },
            { Level.GOLD, new[] { Difficulty.DIFFICULTY_LEVEL_MEDIUM, Difficulty.DIFFICULTY_LEVEL_MEDIUM } },
            { Level.PLATINUM, new[] { Difficulty.DIFFICULTY_LEVEL_MEDIUM, Difficulty.DIFFICULTY_LEVEL_HARD } },
            { Level.DIAMOND, new[] { Difficulty.DIFFICULTY_LEVEL_HARD, Difficulty.DIFFICULTY_LEVEL_IMPOSSIBLE } },
            { Level.KID, new[] { Difficulty.DIFFICULTY_LEVEL_PRIMARY_SCHOOL, Difficulty.DIFFICULTY_LEVEL_PRIMARY_SCHOOL } },
        };
        HashSet<int> rightChoiceIndexes = new HashSet<int>();

        foreach (KeyValuePair<Level, Difficulty[]> level in halves)
        {
            // With one player the pack holds ten questions: the current one plus nine.
            Packs().CreateQuestionPack(level.Key, 1);

            Assert.Equal(9, Packs().GetNumberOfQuestionsLeftBesidesOfCurrent());
            List<Question> questions = PlayPack();
            Assert.Equal(0, Packs().GetNumberOfQuestionsLeftBesidesOfCurrent());
            Assert.Equal(10, questions.Distinct().Count());
            // Both sides are sorted so the order inside the pack does not matter; for SILVER the
            // expected array is five EASY followed by five MEDIUM.
            Difficulty[] expected = Enumerable.Repeat(level.Value[0], 5).Concat(Enumerable.Repeat(level.Value[1], 5)).OrderBy(d => d).ToArray();
            Assert.Equal(expected, questions.Select(q => q.GetDifficultyLevel()).OrderBy(d => d).ToArray());
            if (level.Key == Level.KID)
            {
                AssertKidQuestions(questions);
            }
            foreach (Question question in questions)
            {
                // Wherever the shuffle put the right answer, GetRightChoiceIndex must point to the
                // answer that was recorded as answer 0.
                Assert.Equal(rightAnswers[question], question.GetAnswer(question.GetRightChoiceIndex()));
                rightChoiceIndexes.Add(question.GetRightChoiceIndex());
            }
        }
        // Across all six packs the right answer must have landed in each of the four positions at
        // least once.
        Assert.Equal(new[] { 0, 1, 2, 3 }, rightChoiceIndexes.OrderBy(i => i).ToArray());

        // Four players get ten questions each at every level
        foreach (Level level in halves.Keys)
        {
            // Four players get 4 × 10 = 40 different questions.
            Packs().CreateQuestionPack(level, 4);
            Assert.Equal(40, PlayPack().Distinct().Count());
        }
    }

    [Fact]
    public void ATestPackIsTheSameEveryTimeAndOfItsTestsLevel()
    {
        TestWorld.ResetWithManagers();
        // The last test in the collection is a kid test; the menu test shows its option as the
        // fifth kid test.
        int kidTest = Packs().GetTestCollection().Count - 1;

        Packs().LoadQuestionPack(kidTest);
        List<string> first = PlayPack().Select(q => q.GetQuestion()).ToList();
        // Building a GOLD pack between the two loads shows that a reload does not depend on the
        // previous pack.
        Packs().CreateQuestionPack(Level.GOLD, 1);
        Packs().LoadQuestionPack(kidTest);
        List<Question> second = PlayPack();

        Assert.Equal(10, first.Count);
        Assert.Equal(first, second.Select(q => q.GetQuestion()).ToList());
        AssertKidQuestions(second);
    }

    [Fact]
    public void TheKidButtonTogglesSavesAndAFreshStartPlaysKidPacks()
    {
        TestWorld.ResetWithManagers();
        Button buttonKid = MakeMainMenu();
        // Grey at start: kid mode is off.
        Assert.Equal(new Color(0.75f, 0.75f, 0.75f), buttonKid.GetComponent<Image>().color);

        buttonKid.onClick.Invoke();
        TestWorld.RunFrames(1);

        Assert.True(Packs().IsKidModeEnabled());
        Assert.Equal(new Color(0.03f, 0.53f, 0.78f), buttonKid.GetComponent<Image>().color);
        Assert.Equal("Kid1", buttonKid.transform.GetChild(0).GetComponent<Image>().sprite.name);
        // The click must also be written to Settings.xml, because the restart below reads the
        // setting back.
        Assert.Contains("km=\"1\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "XML", "Settings.xml")));

        // After a restart and a fresh GameManager, kid mode is still on, and even a DIAMOND pack
        // holds only kid questions.
        TestWorld.Restart();
        SingletonMonoBehaviour<GameManager>.CreateInstance();

        Assert.True(Packs().IsKidModeEnabled());
        Packs().CreateQuestionPack(Level.DIAMOND, 1);
        List<Question> questions = PlayPack();
        Assert.Equal(10, questions.Count);
        AssertKidQuestions(questions);
    }

    [Fact]
    public void TheMainMenuStartsWithOnePlayerAndNoTest()
    {
        TestWorld.ResetWithManagers();
        // Values other than the defaults are set first, so the asserts show that opening the main
        // menu resets them to one player and no test (-1).
        Singleton<PlayerManager>.GetInstance().SetNumberOfPlayersToBeCreated(3);
        Packs().SetCurrentTestIndex(4);

        MakeMainMenu();

        Assert.Equal(1, Singleton<PlayerManager>.GetInstance().GetNumberOfPlayersToBeCreated());
        Assert.Equal(-1, Packs().GetCurrentTestIndex());
    }

    [Fact]
    public void TheTestMenuListsEveryTestAndLocksTheLastEight()
    {
        TestWorld.ResetWithManagers();
        TextManager texts = Singleton<TextManager>.GetInstance();
        List<Level> tests = Packs().GetTestCollection();
        Dropdown dropdown = MakeTestMenu();

        // Each option is the level's text plus " # " and a number counted within that level, for
        // example the second bronze test is "# 2".
        Assert.Equal(tests.Count, dropdown.options.Count);
        Assert.Equal(texts.GetText(TextManager.TextID.TEXT_ID_MENU_TEST_TYPE_BRONZE) + " # 1", dropdown.options[0].text);
        Assert.Equal(texts.GetText(TextManager.TextID.TEXT_ID_MENU_TEST_TYPE_BRONZE) + " # 2", dropdown.options[1].text);
        Assert.Equal(texts.GetText(TextManager.TextID.TEXT_ID_MENU_TEST_TYPE_KID) + " # 5", dropdown.options[tests.Count - 1].text);
        // Every test except the last eight is bronze to platinum; the code test shows that those
        // last eight are three diamond tests and then five kid tests.
        Assert.Equal(new[] { Level.BRONZE, Level.SILVER, Level.GOLD, Level.PLATINUM }, tests.Take(tests.Count - 8).Distinct().ToArray());
        Assert.Equal(0, Packs().GetCurrentTestIndex());

        // Count - 9 is the last unlocked test: selecting it sets the index and the name, and OK
        // stays active.
        dropdown.value = tests.Count - 9;
        Assert.Equal(tests.Count - 9, Packs().GetCurrentTestIndex());
        Assert.Equal(dropdown.options[tests.Count - 9].text, Packs().GetCurrentTestName());
        Assert.True(GameObject.Find("ButtonOK").activeSelf);

        dropdown.value = tests.Count - 8;
        // Picking a locked test clears the index to -1 and deactivates OK, so GameObject.Find,
        // which finds only active objects, returns null.
        Assert.Equal(-1, Packs().GetCurrentTestIndex());
        Assert.Null(GameObject.Find("ButtonOK"));
        Assert.Equal(texts.GetText(TextManager.TextID.TEXT_ID_MENU_TEST_CODE_NEEDED), GameObject.Find("TextWarning").GetComponent<Text>().text);
        Assert.Equal(texts.GetText(TextManager.TextID.TEXT_ID_MENU_TEST_SECRET_CODE), GameObject.Find("TextSecretCode").GetComponent<Text>().text);
    }

    [Fact]
    public void EachSecretCodeOpensItsLockedTestAndPressesOK()
    {
        TestWorld.ResetWithManagers();
        List<Level> tests = Packs().GetTestCollection();
        Dropdown dropdown = MakeTestMenu();
        int clicksOK = 0;
        // Counts OK clicks, since each right code presses OK itself.
        GameObject.Find("ButtonOK").GetComponent<Button>().onClick.AddListener(() => clicksOK++);
        // The last locked test is selected first; each code below then selects its own test
        // whatever the dropdown shows.
        dropdown.value = tests.Count - 1;
        string[] codes =
        {
            MenuTestControl.ACCESS_CODE_1, MenuTestControl.ACCESS_CODE_2, MenuTestControl.ACCESS_CODE_3,
            MenuTestControl.ACCESS_CODE_KID_1, MenuTestControl.ACCESS_CODE_KID_2, MenuTestControl.ACCESS_CODE_KID_3,
            MenuTestControl.ACCESS_CODE_KID_4, MenuTestControl.ACCESS_CODE_KID_5
        };
        TypeCode("2");

        for (int i = 0; i < codes.Length; i++)
        {
            TypeCode(codes[i]);

            // Code i opens test Count - 8 + i: i = 0 to 2 are diamond tests and 3 to 7 are kid
            // tests.
            int testIndex = tests.Count - 8 + i;
            Assert.Equal(testIndex, Packs().GetCurrentTestIndex());
            Assert.Equal(dropdown.options[testIndex].text, Packs().GetCurrentTestName());
            Assert.Equal(i < 3 ? Level.DIAMOND : Level.KID, tests[testIndex]);
            Assert.Equal(i + 1, clicksOK);
        }
        Assert.True(GameObject.Find("ButtonOK").activeSelf);
    }

    [Fact]
    public void ARightCodeTypedAfterPickingItsLockedTestLoadsTheQuizWithThatTest()
    {
        TestWorld.ResetWithManagers();
        int testIndex = Packs().GetTestCollection().Count - 8;
        Dropdown dropdown = MakeTestMenu();
        // OK is made to load the quiz scene, so that pressing it through the code can be seen.
        GameObject.Find("ButtonOK").GetComponent<ButtonControl>().mSceneNameLoadedOnClick = "SceneGameQuiz";
        dropdown.value = testIndex;

        TypeCode(MenuTestControl.ACCESS_CODE_1);
        // One more frame lets the scene load take effect.
        TestWorld.RunFrames(1);

        Assert.Equal("SceneGameQuiz", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(testIndex, Packs().GetCurrentTestIndex());
    }

    [Fact]
    public void TheChallengeHoldsEveryQuestionOnceAndCanBeEndedAtTheCurrentOne()
    {
        TestWorld.ResetWithManagers();

        // Asking for 1000 questions still yields every loaded question in the challenge pack.
        Packs().CreateQuestionPackChallenge(1000);

        List<Question> questions = PlayPack();
        Assert.Equal(Singleton<QuestionManager>.GetInstance().GetQuestionCount(), questions.Distinct().Count());

        // After one advance, forcing the end leaves no questions left while the current question
        // stays the same.
        Packs().CreateQuestionPackChallenge(100);
        Packs().AdvanceQuestionIndex();
        Question current = Packs().GetCurrentQuestion();
        Packs().ForceEndingWithCurrentQuestion();
        Assert.Equal(0, Packs().GetNumberOfQuestionsLeftBesidesOfCurrent());
        Assert.Same(current, Packs().GetCurrentQuestion());
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the pack of questions a game plays, from a quiz level, a fixed test or the online
/// challenge, and keeps which question of it is current. Also keeps the kid mode.
/// </summary>
public class QuestionGroupManager : Singleton<QuestionGroupManager>
{
    /// <summary>
    /// In the order of the texts that name them, from TEXT_ID_MENU_TEST_TYPE_BRONZE on.
    /// </summary>
    public enum QuizLevel
    {
        UNDEFINED = -1,
        BRONZE,
        SILVER,
        GOLD,
        PLATINUM,
        DIAMOND,
        KID,
        COUNT
    };

    private const int NUMBER_OF_QUESTIONS_PER_PLAYER = 10;

    // The two difficulties of each quiz level; half of a pack comes from each
    private static readonly Question.DifficultyLevel[,] QUIZ_LEVEL_DIFFICULTIES =
    {
        { Question.DifficultyLevel.DIFFICULTY_LEVEL_EASY, Question.DifficultyLevel.DIFFICULTY_LEVEL_EASY },
        { Question.DifficultyLevel.DIFFICULTY_LEVEL_EASY, Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM },
        { Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM, Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM },
        { Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM, Question.DifficultyLevel.DIFFICULTY_LEVEL_HARD },
        { Question.DifficultyLevel.DIFFICULTY_LEVEL_HARD, Question.DifficultyLevel.DIFFICULTY_LEVEL_IMPOSSIBLE },
        { Question.DifficultyLevel.DIFFICULTY_LEVEL_PRIMARY_SCHOOL, Question.DifficultyLevel.DIFFICULTY_LEVEL_PRIMARY_SCHOOL },
    };

    private bool mIsKidModeEnabled;
    private int mCurrentTestIndex = -1;
    private string mCurrentTestName = string.Empty;

    private List<QuizLevel> mTestCollection;

    // Indexes into QuestionManager of the questions in the current pack
    private List<int> mQuestionIndexes;
    private int mCurrentQuestionIndex;

    public QuestionGroupManager()
    {
        mIsKidModeEnabled = Singleton<ConfigurationManager>.GetInstance().IsKidModeEnabled();

        // The last eight are locked in the test menu: three opened by the codes of the review,
        // then five kid tests
        mTestCollection = new List<QuizLevel>
        {
            QuizLevel.BRONZE, QuizLevel.BRONZE, QuizLevel.SILVER, QuizLevel.SILVER,
            QuizLevel.GOLD, QuizLevel.GOLD, QuizLevel.PLATINUM, QuizLevel.PLATINUM,
            QuizLevel.DIAMOND, QuizLevel.DIAMOND, QuizLevel.DIAMOND,
            QuizLevel.KID, QuizLevel.KID, QuizLevel.KID, QuizLevel.KID, QuizLevel.KID
        };

        mQuestionIndexes = new List<int>();
        mCurrentQuestionIndex = 0;
    }

    public string GetQuizLevelName(QuizLevel quizLevel)
    {
        return Singleton<TextManager>.GetInstance().GetText((TextManager.TextID)((int)TextManager.TextID.TEXT_ID_MENU_TEST_TYPE_BRONZE + (int)quizLevel));
    }

    public bool IsKidModeEnabled()
    {
        return mIsKidModeEnabled;
    }

    public void SetIsKidModeEnabled(bool isKidModeEnabled)
    {
        mIsKidModeEnabled = isKidModeEnabled;
    }

    public int GetCurrentTestIndex()
    {
        return mCurrentTestIndex;
    }

    public void SetCurrentTestIndex(int currentTestIndex)
    {
        mCurrentTestIndex = currentTestIndex;
    }

    public string GetCurrentTestName()
    {
        return mCurrentTestName;
    }

    public void SetCurrentTestName(string currentTestName)
    {
        mCurrentTestName = currentTestName;
    }

    public List<QuizLevel> GetTestCollection()
    {
        return mTestCollection;
    }

    /*
     * Question packs
     */
    public void CreateQuestionPack(QuizLevel quizLevel, int numberOfPlayers)
    {
        mQuestionIndexes.Clear();
        AddQuestionsOfQuizLevel(quizLevel, NUMBER_OF_QUESTIONS_PER_PLAYER * numberOfPlayers);
        StartQuestionPack();
    }

    public void LoadQuestionPack(int testIndex)
    {
        mQuestionIndexes.Clear();

        //  The same questions for the same test every time
        Random.InitState(testIndex);
        AddQuestionsOfQuizLevel(mTestCollection[testIndex], NUMBER_OF_QUESTIONS_PER_PLAYER);
        StartQuestionPack();
    }

    public void CreateQuestionPackChallenge(int numberOfQuestions)
    {
        mQuestionIndexes.Clear();
        Singleton<QuestionManager>.GetInstance().AddQuestions(ref mQuestionIndexes, Mathf.Min(numberOfQuestions, Singleton<QuestionManager>.GetInstance().GetQuestionCount()));
        StartQuestionPack();
    }

    private void AddQuestionsOfQuizLevel(QuizLevel quizLevel, int numberOfQuestions)
    {
        //  Kid mode plays primary school questions at every level
        int levelIndex = mIsKidModeEnabled ? (int)QuizLevel.KID : (int)quizLevel;
        Question.Subject subjectExcluded = (levelIndex == (int)QuizLevel.KID) ? Question.Subject.SUBJECT_ADULTS : Question.Subject.SUBJECT_NONE;
        int numberOfQuestionsOfFirstDifficulty = numberOfQuestions / 2;

        Singleton<QuestionManager>.GetInstance().AddQuestions(ref mQuestionIndexes, numberOfQuestionsOfFirstDifficulty, QUIZ_LEVEL_DIFFICULTIES[levelIndex, 0], Question.Subject.SUBJECT_NONE, subjectExcluded);
        Singleton<QuestionManager>.GetInstance().AddQuestions(ref mQuestionIndexes, numberOfQuestions - numberOfQuestionsOfFirstDifficulty, QUIZ_LEVEL_DIFFICULTIES[levelIndex, 1], Question.Subject.SUBJECT_NONE, subjectExcluded);
    }

    private void StartQuestionPack()
    {
        mCurrentQuestionIndex = 0;

        //  Otherwise the right answer would always be the first one
        for (int i = 0; i < mQuestionIndexes.Count; i++)
        {
            Singleton<QuestionManager>.GetInstance().GetQuestion(mQuestionIndexes[i]).RandomizeAnswers();
        }
    }

    public Question GetCurrentQuestion()
    {
        return Singleton<QuestionManager>.GetInstance().GetQuestion(mQuestionIndexes[mCurrentQuestionIndex]);
    }

    public void AdvanceQuestionIndex()
    {
        mCurrentQuestionIndex++;
    }

    public int GetNumberOfQuestionsLeftBesidesOfCurrent()
    {
        return mQuestionIndexes.Count - 1 - mCurrentQuestionIndex;
    }

    public void ForceEndingWithCurrentQuestion()
    {
        mQuestionIndexes.RemoveRange(mCurrentQuestionIndex + 1, mQuestionIndexes.Count - 1 - mCurrentQuestionIndex);
    }
}

/*
 * Tests for texts and questions per language, the saved settings file, rank points, the options
 * screen, background music, the score board and the editor's question conversion, all reached
 * through the managers' singletons. Each test first clears the world with TestWorld.Reset or
 * ResetWithManagers. The persistence tests save with ConfigurationManager.SaveConfiguration and
 * then call RestartKeepingSettings, so a fresh GameManager has to read the file under
 * Application.persistentDataPath back. The one test that moves a shipped file and sets the
 * UNITY_EDITOR variable undoes both in a finally block.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataAndSettingsTests
{
    private static string GetSettingsPath()
    {
        // The file SaveConfiguration writes; tests read it right after saving, and overwrite it to
        // alter saved values before the next run.
        return Path.Combine(Application.persistentDataPath, "XML/Settings.xml");
    }

    /// <summary>
    /// A new run of the game: no objects or managers, but the saved settings stay.
    /// </summary>
    private static void RestartKeepingSettings()
    {
        // Restart drops objects and managers but leaves the settings file, and a new GameManager
        // is expected to rebuild the managers from it, which is what the assertions after each
        // call check.
        TestWorld.Restart();
        SingletonMonoBehaviour<GameManager>.CreateInstance();
    }

    private static void ReachRank(int rank)
    {
        // A call raises the rank by at most one step whatever the points, so reaching rank n from
        // 0 takes n calls. Rank 10 is the maximum, where points stop raising it, so asking for
        // more would never leave the loop.
        while (Singleton<ScoreManager>.GetInstance().GetLocalRank() < rank)
        {
            Singleton<ScoreManager>.GetInstance().IncreaseRankPointsAndGetIsRankIncreased(100000);
        }
    }

    private static AudioSource GetMusicSource()
    {
        // Indexes the found sources by SoundManager's music ID, so it relies on them coming back
        // in the order AudioSourceID numbers them.
        return ((AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))[(int)SoundManager.AudioSourceID.AUDIO_SOURCE_ID_MUSIC];
    }

    [Fact]
    public void EachLanguageLoadsItsTextsAndCheckedQuestionsAndSwitchingReloadsBoth()
    {
        TestWorld.ResetWithManagers();
        TextManager textManager = Singleton<TextManager>.GetInstance();
        QuestionManager questionManager = Singleton<QuestionManager>.GetInstance();
        // With no saved settings the game starts in Spanish, which is the language switched away
        // from below.
        Assert.Equal("Idioma", textManager.GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_LANGUAGE));
        Assert.Equal(163, questionManager.GetQuestionCount());
        Assert.Equal("¿Cuál es el símbolo químico del oro?", questionManager.GetQuestion(0).GetQuestion());

        Singleton<ConfigurationManager>.GetInstance().SetLanguageID(ConfigurationManager.LanguageID.LANGUAGE_ID_ENGLISH);

        Assert.Equal("Language", textManager.GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_LANGUAGE));
        Assert.Equal(163, questionManager.GetQuestionCount());
        Assert.Equal("What is the chemical symbol for gold?", questionManager.GetQuestion(0).GetQuestion());
        // The check-code match is logged once per question file loaded, Spanish at start and
        // English after the switch, and no REWRITE message may appear.
        Assert.Equal(2, Regex.Matches(TestWorld.GetLog(), "CODES ARE EQUAL").Count);
        Assert.DoesNotContain("REWRITE", TestWorld.GetLog());
    }

    [Fact]
    public void SavedSettingsAreReadBackByTheNextRunWithThePasswordEncoded()
    {
        TestWorld.ResetWithManagers();
        Singleton<ConfigurationManager>.GetInstance().SetLanguageID(ConfigurationManager.LanguageID.LANGUAGE_ID_ENGLISH);
        Singleton<SoundManager>.GetInstance().SetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC, 0.25f);
        Singleton<SoundManager>.GetInstance().SetVolume(SoundManager.VolumeID.VOLUME_ID_EFFECTS, 0.5f);
        Singleton<PlayerManager>.GetInstance().SetLocalPlayerNickname("Ada");
        Singleton<PlayerManager>.GetInstance().SetLocalPlayerPass("s3cret!");
        Singleton<PlayerManager>.GetInstance().SetLocalPlayerAdditionalInfo("Lab 7");
        Singleton<QuestionGroupManager>.GetInstance().SetIsKidModeEnabled(true);
        // Rank 2 has a 4000-point step, so after 700 more points 3300 should remain after the
        // restart.
        ReachRank(2);
        Singleton<ScoreManager>.GetInstance().IncreaseRankPointsAndGetIsRankIncreased(700);

        Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
        // The password must not be in the file as typed, yet the next run must read it back as
        // typed.
        Assert.DoesNotContain("s3cret!", File.ReadAllText(GetSettingsPath()));
        RestartKeepingSettings();

        Assert.Equal(ConfigurationManager.LanguageID.LANGUAGE_ID_ENGLISH, Singleton<ConfigurationManager>.GetInstance().GetLanguageID());
        Assert.Equal("English", Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_LANGUAGE_EN));
        Assert.Equal("What is the chemical symbol for gold?", Singleton<QuestionManager>.GetInstance().GetQuestion(0).GetQuestion());
        Assert.Equal(0.25f, Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC));
        Assert.Equal(0.5f, Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_EFFECTS));
        Assert.Equal("Ada", Singleton<PlayerManager>.GetInstance().GetLocalPlayerNickname());
        Assert.Equal("s3cret!", Singleton<PlayerManager>.GetInstance().GetLocalPlayerPass());
        Assert.Equal("Lab 7", Singleton<PlayerManager>.GetInstance().GetLocalPlayerAdditionalInfo());
        Assert.True(Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled());
        Assert.Equal(2, Singleton<ScoreManager>.GetInstance().GetLocalRank());
        Assert.Equal(4000 - 700, Singleton<ScoreManager>.GetInstance().GetPointsToNextRank());
    }

    [Fact]
    public void AFailedCheckCodeResetsRankToZeroAndPointsToTheNextThresholdOfTheRankKept()
    {
        TestWorld.ResetWithManagers();
        ReachRank(3);
        // Rank 3 has a 5000-point step, so 4900 remain when this is saved.
        Singleton<ScoreManager>.GetInstance().IncreaseRankPointsAndGetIsRankIncreased(100);
        Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
        string settings = File.ReadAllText(GetSettingsPath());

        // Prefixing a digit to the nx value alone keeps rank 3 but puts the remaining points back
        // to the whole 5000 step.
        File.WriteAllText(GetSettingsPath(), settings.Replace("nx=\"", "nx=\"1"));
        RestartKeepingSettings();
        Assert.Equal(3, Singleton<ScoreManager>.GetInstance().GetLocalRank());
        Assert.Equal(5000, Singleton<ScoreManager>.GetInstance().GetPointsToNextRank());

        // Changing the rk value's 3 to 9 as well drops the rank to 0, with rank 0's full 2000
        // step.
        File.WriteAllText(GetSettingsPath(), settings.Replace("rk=\"3*", "rk=\"9*").Replace("nx=\"", "nx=\"1"));
        RestartKeepingSettings();
        Assert.Equal(0, Singleton<ScoreManager>.GetInstance().GetLocalRank());
        Assert.Equal(2000, Singleton<ScoreManager>.GetInstance().GetPointsToNextRank());
    }

    [Fact]
    public void PointsCountDownToOneRankACallAndStopAtTheMaximumRank()
    {
        TestWorld.ResetWithManagers();
        ScoreManager scoreManager = Singleton<ScoreManager>.GetInstance();

        // Rank 0 needs 2000, so 500 leave 1500 and raise nothing.
        Assert.False(scoreManager.IncreaseRankPointsAndGetIsRankIncreased(500));
        Assert.Equal(1500, scoreManager.GetPointsToNextRank());
        // 20000 far exceeds the 1500 left, yet the rank rises once and the surplus is dropped:
        // rank 1 starts with its full 3000. Steps grow by 1000 a rank: 2000, 3000, 4000, 5000.
        Assert.True(scoreManager.IncreaseRankPointsAndGetIsRankIncreased(20000));
        Assert.Equal(1, scoreManager.GetLocalRank());
        Assert.Equal(3000, scoreManager.GetPointsToNextRank());

        ReachRank(10);
        // At the maximum rank nothing remains to the next, and further points report no increase.
        Assert.Equal(0, scoreManager.GetPointsToNextRank());
        Assert.False(scoreManager.IncreaseRankPointsAndGetIsRankIncreased(100000));
        Assert.Equal(10, scoreManager.GetLocalRank());
    }

    [Fact]
    public void TheOptionsScreenSwitchesLanguageAndSetsTheMusicVolume()
    {
        TestWorld.ResetWithManagers();
        Dropdown dropdown = TestWorld.MakeWithText<Dropdown>("DropdownLanguage");
        dropdown.gameObject.AddComponent<DropdownControl>();
        Slider slider = TestWorld.MakeWithText<Slider>("SliderVolumeMusic");
        // The slider works in percent: 0..100 stands for volumes 0..1, so the default 0.05 shows
        // as 5% and 75 sets 0.75.
        slider.maxValue = 100f;
        Text percentage = TestWorld.Make<Text>("SliderVolumeMusicValue", slider.gameObject);
        TestWorld.Make<MenuOptionsControl>("MenuOptionsControl");
        TestWorld.RunFrames(1);
        // Language names are shown in the current language, Spanish here. English is index 0 and
        // Spanish index 1, so the value starts at 1.
        Assert.Equal(new[] { "Inglés", "Español" }, dropdown.options.ConvertAll(option => option.text));
        Assert.Equal(1, dropdown.value);
        Assert.Equal("5%", percentage.text);

        // Setting either value invokes its onValueChanged, so the controls react with no click.
        dropdown.value = 0;
        slider.value = 75f;

        Assert.Equal(ConfigurationManager.LanguageID.LANGUAGE_ID_ENGLISH, Singleton<ConfigurationManager>.GetInstance().GetLanguageID());
        Assert.Equal("What is the chemical symbol for gold?", Singleton<QuestionManager>.GetInstance().GetQuestion(0).GetQuestion());
        Assert.Equal(new[] { "English", "Spanish" }, dropdown.options.ConvertAll(option => option.text));
        // The captions are each control's child Text, made by MakeWithText, and are relabelled in
        // English.
        Assert.Equal("Language", dropdown.GetComponentInChildren<Text>().text);
        Assert.Equal("Music volume", slider.GetComponentInChildren<Text>().text);
        Assert.Equal(0.75f, Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC));
        Assert.Equal(0.75f, GetMusicSource().volume);
        Assert.Equal("75%", percentage.text);
    }

    [Fact]
    public void ChangingToThePlayingTrackDoesNotRestartItButAnotherTrackSwitches()
    {
        TestWorld.ResetWithManagers();
        SoundManager soundManager = Singleton<SoundManager>.GetInstance();
        soundManager.ChangeBackgroundMusic(SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_1);
        AudioSource music = GetMusicSource();
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("Music01", music.clip.name);
        // With no saved settings the music plays at 0.05, which is also the 5% in the options
        // test.
        Assert.Equal(0.05f, music.volume);

        // A restart would loop it again
        music.loop = false;
        soundManager.ChangeBackgroundMusic(SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_1);
        Assert.False(music.loop);

        // A different track replaces the clip and loops again, so the loop flag cleared above is
        // set back.
        soundManager.ChangeBackgroundMusic(SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_2);
        Assert.Equal("Music02", music.clip.name);
        Assert.True(music.loop);
    }

    [Fact]
    public void EntriesAreOrderedByScoreWithTiesKeptInArrivalOrder()
    {
        TestWorld.ResetWithManagers();
        ScoreManager scoreManager = Singleton<ScoreManager>.GetInstance();

        // The name holds fields split at '|': Ann is the name and Lab 7 the additional info. The
        // return value is the index where the entry lands.
        Assert.Equal(0, scoreManager.TryToAddEntryAndGetIndex("Ann|Lab 7|x", 100, 0));
        Assert.Equal(0, scoreManager.TryToAddEntryAndGetIndex("Bob", 300, 1));
        // Cid ties Ann at 100 and goes after her, at 2, because Bob's 300 has already pushed Ann
        // to 1.
        Assert.Equal(2, scoreManager.TryToAddEntryAndGetIndex("Cid", 100, 2));

        Assert.Equal("Ann", scoreManager.GetScoreEntry(1).GetName());
        Assert.Equal("Lab 7", scoreManager.GetScoreEntry(1).GetAdditionalInfo());
        // A name with no '|' leaves the additional info empty.
        Assert.Equal("", scoreManager.GetScoreEntry(0).GetAdditionalInfo());
        Assert.Equal("Cid", scoreManager.GetScoreEntry(2).GetName());
    }

    [Fact]
    public void OnAFullBoardOnlyAnEnsuredNewNameReplacesTheLast()
    {
        TestWorld.ResetWithManagers();
        ScoreManager scoreManager = Singleton<ScoreManager>.GetInstance();
        // The last argument caps this board at two entries, so Ann at 300 and Bob at 200 fill it.
        scoreManager.TryToAddEntryAndGetIndex("Ann", 300, 0, false, 2);
        scoreManager.TryToAddEntryAndGetIndex("Bob", 200, 1, false, 2);

        // With the fourth argument false, a score below the last one on a full board is refused
        // with -1.
        Assert.Equal(-1, scoreManager.TryToAddEntryAndGetIndex("Cid", 100, 2, false, 2));
        // With it true, a name already on the board is still refused.
        Assert.Equal(-1, scoreManager.TryToAddEntryAndGetIndex("Bob", 100, 2, true, 2));
        // A name not yet on the board replaces the last entry, Bob, despite the lower score, and
        // the board stays at two.
        Assert.Equal(1, scoreManager.TryToAddEntryAndGetIndex("Cid", 100, 2, true, 2));

        Assert.Equal(2, scoreManager.GetNumberOfScoreEntries());
        Assert.Equal("Cid", scoreManager.GetScoreEntry(1).GetName());
        Assert.Equal(100, scoreManager.GetScoreEntry(1).GetScore());
    }

    [Fact]
    public void APlayerBelowTheVisibleBoardIsShownInItsLastSlot()
    {
        TestWorld.ResetWithManagers();
        ScoreManager scoreManager = Singleton<ScoreManager>.GetInstance();
        for (int i = 0; i < 12; i++)
        {
            scoreManager.TryToAddEntryAndGetIndex("P" + i, 1000 - i, i, false, 20);
        }
        // -1 while no entry carries the local nickname.
        Assert.Equal(-1, scoreManager.ImportScoreEntriesAndReturnPlayerIndex());

        Singleton<PlayerManager>.GetInstance().SetLocalPlayerNickname("P11");

        // P11 has index 11, below the ten visible slots: the import returns its true index and
        // shows it in slot 9 with its score of 1000 - 11.
        Assert.Equal(11, scoreManager.ImportScoreEntriesAndReturnPlayerIndex());
        Assert.Equal("P11", scoreManager.GetScoreEntry(9).GetName());
        Assert.Equal(989, scoreManager.GetScoreEntry(9).GetScore());
    }

    [Fact]
    public void InTheEditorAMissingQuestionFileIsConvertedFromTheExportThenLoadedFromIt()
    {
        string xmlFolder = Application.dataPath + "/Resources/XML/";
        // The process ID keeps the parked copy's name apart from other test processes.
        string shippedFileMoved = Path.Combine(Path.GetTempPath(), "QuestionsES-" + Environment.ProcessId + ".xml");
        // Moving the shipped Spanish file away makes it missing, so the start-up load has to
        // convert Questions.xml.
        File.Move(xmlFolder + "QuestionsES.xml", shippedFileMoved);
        File.WriteAllText(xmlFolder + "Questions.xml",
            "<preguntas><pregunta>" +
            "<enunciadoIdioma idioma=\"en\">Formula of water?</enunciadoIdioma>" +
            "<enunciadoIdioma idioma=\"es\">&lt;p&gt;¿Fórmula del agua?&lt;/p&gt;</enunciadoIdioma>" +
            "<respuestaIdioma idioma=\"es\"><opcion1>H&lt;sub&gt;2&lt;/sub&gt;O</opcion1><opcion2>CO&lt;sub&gt;2&lt;/sub&gt;</opcion2>" +
            "<opcion3>NaCl</opcion3><opcion4>Ca&lt;sup&gt;2+&lt;/sup&gt;</opcion4><explicacionCorta>Dos de hidrógeno.</explicacionCorta></respuestaIdioma>" +
            "<tema ido=\"0000000001\"/><dificultad ido=\"0000000002\"/><autor nombre=\"Ana\" apellidos=\"Ruiz\"/><centro>Centro</centro><imagen>agua</imagen>" +
            "</pregunta></preguntas>");
        try
        {
            TestWorld.Reset();
            // Set before GameManager is created, so the start-up load already takes the editor
            // path.
            Environment.SetEnvironmentVariable("UNITY_EDITOR", "1");
            SingletonMonoBehaviour<GameManager>.CreateInstance();

            Question question = Singleton<QuestionManager>.GetInstance().GetQuestion(0);
            Assert.Equal(1, Singleton<QuestionManager>.GetInstance().GetQuestionCount());
            // The markup is stripped from the question, sub and sup tags become Unicode subscript
            // and superscript, and the image name gains .jpg.
            Assert.Equal("¿Fórmula del agua?", question.GetQuestion());
            Assert.Equal(new[] { "H₂O", "CO₂", "NaCl", "Ca²⁺" }, question.GetAnswers());
            Assert.Equal(Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM, question.GetDifficultyLevel());
            Assert.Equal("agua.jpg", question.GetImageName());

            // Loading Spanish again finds the file the conversion wrote, logs that it exists and
            // that its codes match, and still reads H₂O.
            Singleton<ConfigurationManager>.GetInstance().SetLanguageID(ConfigurationManager.LanguageID.LANGUAGE_ID_SPANISH);

            Assert.Contains("QuestionsES/EN Exists", TestWorld.GetLog());
            Assert.Contains("CODES ARE EQUAL", TestWorld.GetLog());
            Assert.Equal("H₂O", Singleton<QuestionManager>.GetInstance().GetQuestion(0).GetAnswer(0));
        }
        finally
        {
            // Clears the variable and deletes the written Questions.xml and QuestionsES.xml before
            // the shipped file is moved back, since the move would fail onto an existing file.
            Environment.SetEnvironmentVariable("UNITY_EDITOR", null);
            File.Delete(xmlFolder + "Questions.xml");
            File.Delete(xmlFolder + "QuestionsES.xml");
            File.Move(shippedFileMoved, xmlFolder + "QuestionsES.xml");
        }
    }
}

/*
 * Drives the online flow end to end through the real managers in a freshly reset test world:
 * sign-in, score upload, leaderboard retrieval, the login, ranking and online menu screens, and
 * choosing a region from a continent code. Each test calls Reset, builds only the UI objects a
 * screen control looks up by name, advances frames or seconds through TestWorld, and then checks
 * manager state, the active scene and the error log. Requests go through NetClientManager.Request,
 * and their outcome is read from per-request-type status flags. Log checks start from an offset
 * taken at reset, so errors written while the managers load are left out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using RequestType = NetClientManager.RequestType;
using RequestStatus = NetClientManager.RequestStatus;

public class OnlineTests
{
    /// <summary>
    /// Length of the error log just after Reset. GetNewErrors drops everything before this offset,
    /// so the settings-loading error mentioned on Reset cannot make the "Exception" checks fail.
    /// </summary>
    private static int mErrorLogStart;

    /// <summary>
    /// Each access calls GetInstance again instead of keeping a reference, so these always reach
    /// the instance GetInstance returns at that moment, including after Reset.
    /// </summary>
    private static NetClientManager Net { get { return Singleton<NetClientManager>.GetInstance(); } }
    private static PlayerManager Players { get { return Singleton<PlayerManager>.GetInstance(); } }
    private static ScoreManager Scores { get { return Singleton<ScoreManager>.GetInstance(); } }

    /// <summary>
    /// A clean world with managers; with no saved settings yet, their loading logs an error first.
    /// </summary>
    private static void Reset()
    {
        TestWorld.ResetWithManagers();
        // This is taken after ResetWithManagers, so the loading error written during the reset
        // falls before the offset.
        mErrorLogStart = TestWorld.GetErrorLog().Length;
    }

    private static string GetNewErrors()
    {
        return TestWorld.GetErrorLog().Substring(mErrorLogStart);
    }

    private static bool TakeResult(RequestType requestType)
    {
        // Only the success flag decides the result. A false return covers both a failed request
        // and a request with no status at all.
        bool isSuccess = Net.IsRequestStatusRetrievedAndReset(requestType, RequestStatus.REQUEST_STATUS_SUCCESS);
        // The fail status is queried too and its answer thrown away, so that a leftover status for
        // this type does not carry into a later check.
        Net.IsRequestStatusRetrievedAndReset(requestType, RequestStatus.REQUEST_STATUS_FAIL);
        return isSuccess;
    }

    /// <summary>
    /// Nickname and additional info go on the local player before the request, because the sign-in
    /// request itself carries only the password. The result is read straight after Request with no
    /// frames run, and the tests assert success, so the request has finished by the time Request
    /// returns.
    /// </summary>
    private static bool SignIn(string nickname, string additionalInfo, string password)
    {
        Players.SetLocalPlayerNickname(nickname);
        Players.SetLocalPlayerAdditionalInfo(additionalInfo);
        Net.Request(RequestType.REQUEST_TYPE_REQUEST_SIGN_IN, password);
        return TakeResult(RequestType.REQUEST_TYPE_REQUEST_SIGN_IN);
    }

    /// <summary>
    /// No result is read here. The game name set first chooses which board the score goes to, and
    /// the score travels as its decimal string.
    /// </summary>
    private static void Upload(string gameName, int score)
    {
        Players.SetCurrentGameName(gameName);
        Net.Request(RequestType.REQUEST_TYPE_REQUEST_UPLOAD_SCORE, score.ToString());
    }

    private static bool GetLeaderboard(string boardName)
    {
        Net.Request(RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, boardName);
        // The part-2 status is taken and dropped so it does not linger. Only the main request type
        // decides the returned result.
        TakeResult(RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2);
        return TakeResult(RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD);
    }

    private static T Find<T>(string name)
    {
        // GameObject.Find returns null for an unknown name, so a missing object throws a
        // NullReferenceException here instead of failing an assertion.
        return GameObject.Find(name).GetComponent<T>();
    }

    private static string GetText(TextManager.TextID textId)
    {
        return Singleton<TextManager>.GetInstance().GetText(textId);
    }

    /// <summary>
    /// Each character goes through onValidateInput, then editing ends, as a keyboard would do it.
    /// </summary>
    private static void Type(InputField inputField, string text)
    {
        // Clearing the field first makes Type replace the content rather than append to it.
        inputField.text = string.Empty;
        foreach (char addedChar in text)
        {
            // The validator receives the current text and the end index as the insertion point. A
            // returned '\0' drops the character: in the filter test, typing "Al!" leaves "Al" in
            // the field.
            char validatedChar = inputField.onValidateInput(inputField.text, inputField.text.Length, addedChar);
            if (validatedChar != 0)
            {
                inputField.text += validatedChar;
            }
        }
        // The stored nickname and password are asserted only after this call, which passes the
        // finished text.
        inputField.onEndEdit.Invoke(inputField.text);
    }

    private static void MakeGhostButton(string sceneName)
    {
        Button button = TestWorld.MakeButton("ButtonGhostNextScene");
        // Tests then compare the active scene with the scene name stored on this button.
        button.gameObject.tag = "ButtonGhost";
        button.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = sceneName;
    }

    private static void MakeLoginScreen()
    {
        // For each of the three fields this creates an input and a title text, and a content text
        // for every field except the password.
        foreach (string field in new[] { "Nickname", "Info", "Password" })
        {
            TestWorld.Make<InputField>("InputField" + field);
            TestWorld.Make<Text>("InputField" + field + "Title");
            if (field != "Password")
            {
                TestWorld.Make<Text>("InputField" + field + "Content");
            }
        }
        TestWorld.Make<Text>("TextWarningError");
        TestWorld.Make<Text>("TextWarningAnonymous");
        TestWorld.Make<Text>("TextPasswordNavigationSupport");
        TestWorld.MakeButton("ButtonContinue").GetComponent<ButtonControl>().mIsClickFlagUsed = true;
        TestWorld.MakeButton("ButtonCancel");
        MakeGhostButton("SceneMenuOnline");
        TestWorld.Make<MenuLoginControl>("MenuLoginControl");
        // One frame lets the login control start and find these objects.
        TestWorld.RunFrames(1);
    }

    private static List<Text> MakeRankingColumn(string name, int numberOfRows)
    {
        GameObject column = TestWorld.Make<Image>(name).gameObject;
        List<Text> texts = new List<Text>();
        for (int i = 0; i < numberOfRows; i++)
        {
            // Each row is an Image child of the column, holding one Text. The list keeps row
            // order, so index 0 is the top row.
            texts.Add(TestWorld.Make<Text>("Text", TestWorld.Make<Image>("Row", column).gameObject));
        }
        return texts;
    }

    [Fact]
    public void AFirstSignInOnTheLoginScreenRegistersAndMovesToTheOnlineMenu()
    {
        Reset();
        MakeLoginScreen();

        Type(Find<InputField>("InputFieldNickname"), "Ann");
        Type(Find<InputField>("InputFieldInfo"), "Madrid");
        Type(Find<InputField>("InputFieldPassword"), "secret1");
        Find<Button>("ButtonContinue").onClick.Invoke();
        // Five frames give the control time to send the sign-in and load the next scene.
        TestWorld.RunFrames(5);

        Assert.True(Net.IsLoggedIn());
        Assert.Equal("SceneMenuOnline", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("Exception", GetNewErrors());
    }

    [Fact]
    public void AWrongPasswordForATakenNicknameShowsTheErrorForFourSecondsAndClearsThePassword()
    {
        Reset();
        // Registering the nickname beforehand makes the screen's attempt hit a taken nickname with
        // a different password.
        Assert.True(SignIn("Ann", "", "secret1"));
        MakeLoginScreen();
        InputField password = Find<InputField>("InputFieldPassword");
        Button continueButton = Find<Button>("ButtonContinue");

        Type(Find<InputField>("InputFieldNickname"), "Ann");
        Type(password, "wrong1");
        continueButton.onClick.Invoke();
        TestWorld.RunFrames(5);

        // The scene name staying empty shows that no scene was loaded after the rejected login.
        Assert.Equal(string.Empty, SceneManager.GetActiveScene().name);
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_INVALID_PASSWORD), Find<Text>("TextWarningError").text);
        Assert.Equal(string.Empty, password.text);
        Assert.True(Players.IsLocalPlayerPassInvalid());
        Assert.True(continueButton.interactable);
        // This checks the whole log, not GetNewErrors, since the message is an expected one.
        Assert.Contains("ERROR: Login Failed.", TestWorld.GetErrorLog());
        TestWorld.RunSeconds(4);
        Assert.Equal(string.Empty, Find<Text>("TextWarningError").text);

        // Retyping the correct password on the same screen signs in, so the failed attempt does
        // not lock the screen.
        Type(password, "secret1");
        continueButton.onClick.Invoke();
        TestWorld.RunFrames(5);
        Assert.Equal("SceneMenuOnline", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheLoginFieldsFilterAndPadWhatIsTypedAndAnEmptyNicknameIsAnonymous()
    {
        Reset();
        MakeLoginScreen();
        InputField nickname = Find<InputField>("InputFieldNickname");
        Text warningAnonymous = Find<Text>("TextWarningAnonymous");
        // Before anything is typed, the nickname field shows the anonymous placeholder and the
        // anonymous warning is visible.
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS), nickname.text);
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_WARNING_ANONYMOUS), warningAnonymous.text);

        Type(nickname, "Al!");
        Assert.Equal("Al", nickname.text);
        // The two accepted characters are stored padded with a space to three characters, and any
        // real nickname clears the anonymous warning.
        Assert.Equal("Al ", Players.GetLocalPlayerNickname());
        Assert.Equal(string.Empty, warningAnonymous.text);

        Type(nickname, "Abcdefghijklmn");
        // Fourteen typed characters are stored as the first eleven.
        Assert.Equal("Abcdefghijk", Players.GetLocalPlayerNickname());

        Type(nickname, "");
        // An empty nickname marks the player invalid and restores the placeholder and warning.
        Assert.True(Players.IsLocalPlayerNicknameInvalid());
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS), nickname.text);
        Assert.Equal(GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_WARNING_ANONYMOUS), warningAnonymous.text);

        Type(Find<InputField>("InputFieldPassword"), "abc");
        // A three-character password is stored padded with '*' to six characters.
        Assert.Equal("abc***", Players.GetLocalPlayerPass());
    }

    [Fact]
    public void UploadedScoresComeBackOrderedWithThePlayersOwnEntryInTheLastRow()
    {
        Reset();
        // Eleven players sign in from P10 down to P0, scoring 1100 down to 100, so the last one
        // signed in, P0, has the lowest score.
        for (int i = 10; i >= 0; i--)
        {
            Assert.True(SignIn("P" + i, "City" + i, "secret" + i));
            Upload("Global", (i + 1) * 100);
        }

        Assert.True(GetLeaderboard("Global"));

        // The board holds ten rows, not eleven. Rows 0 to 8 are the top nine (1100 down to 300,
        // positions 0 to 8), and row 9 is the signed-in player, P0 with 100 at position 10. P1
        // with 200 is therefore not listed.
        Assert.Equal(10, Scores.GetNumberOfScoreEntries());
        Assert.Equal("P10", Scores.GetScoreEntry(0).GetName());
        Assert.Equal("City10", Scores.GetScoreEntry(0).GetAdditionalInfo());
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(1100 - i * 100, Scores.GetScoreEntry(i).GetScore());
            Assert.Equal(i, Scores.GetScoreEntry(i).GetPositionInOtherLeaderboard());
        }
        Assert.Equal("P0", Scores.GetScoreEntry(9).GetName());
        Assert.Equal(100, Scores.GetScoreEntry(9).GetScore());
        Assert.Equal(10, Scores.GetScoreEntry(9).GetPositionInOtherLeaderboard());
        // The player's row index is 9, the appended last row.
        Assert.Equal(9, Scores.ImportScoreEntriesAndReturnPlayerIndex());
    }

    [Fact]
    public void TheTournamentBoardLeavesOutZeroScoresAndNoPlayerIsListedTwice()
    {
        Reset();
        Assert.True(SignIn("Bea", "", "secret2"));
        Upload("high_score", 0);
        Assert.True(SignIn("Ann", "", "secret1"));
        // The zero-score upload is recorded but not listed. With only the 500 score on the board,
        // the signed-in player's top entry is also their own row, so no extra row is added and the
        // count stays 1.
        Upload("high_score", 500);

        Assert.True(GetLeaderboard("high_score"));
        Assert.Equal(1, Scores.GetNumberOfScoreEntries());
        Assert.Equal(0, Scores.ImportScoreEntriesAndReturnPlayerIndex());

        Assert.True(SignIn("Bea", "", "secret2"));
        Assert.True(GetLeaderboard("high_score"));
        Assert.Equal(1, Scores.GetNumberOfScoreEntries());
        Assert.Equal("Ann", Scores.GetScoreEntry(0).GetName());
        // A player whose only score is zero is not listed at all, and -1 marks that no row is
        // theirs.
        Assert.Equal(-1, Scores.ImportScoreEntriesAndReturnPlayerIndex());
    }

    [Fact]
    public void TheRankingScreenShowsTheRowsWithThePlayerHighlighted()
    {
        Reset();
        // Upload order is 100, 300, 200, so the last player signed in holds 200 and ranks second.
        foreach ((string nickname, int score) in new[] { ("Cal", 100), ("Ann", 300), ("Bea", 200) })
        {
            Assert.True(SignIn(nickname, "", "secret1"));
            Upload("Global", score);
        }
        Dropdown dropdown = TestWorld.Make<Dropdown>("DropdownRegion");
        List<Text> names = MakeRankingColumn("ImageRankingNameColumn", 4);
        List<Text> scores = MakeRankingColumn("ImageRankingScoreColumn", 4);
        TestWorld.Make<MenuRankingControl>("MenuRankingControl");

        // Two frames let the ranking control request the board and fill the rows.
        TestWorld.RunFrames(2);

        // Four rows but three scores: the unused fourth row is left as empty text.
        Assert.Equal(new[] { "1.  Ann", "2.  Bea", "3.  Cal", "" }, names.ConvertAll(text => text.text));
        Assert.Equal(new[] { "300", "200", "100", "" }, scores.ConvertAll(text => text.text));
        // Row 1 belongs to the signed-in player with 200 and is drawn in orange, unlike row 0.
        Assert.Equal(new Color(1f, 0.4f, 0f, 1f), names[1].color);
        Assert.NotEqual(names[1].color, names[0].color);
        Assert.True(dropdown.interactable);
        Assert.DoesNotContain("Exception", GetNewErrors());
    }

    [Fact]
    public void SigningOutOnTheOnlineMenuEndsTheLoginAndLeaderboardsFail()
    {
        Reset();
        Assert.True(SignIn("Ann", "", "secret1"));
        Upload("Global", 100);
        TestWorld.MakeButton("ButtonGlobal");
        Button signOut = TestWorld.MakeButton("ButtonSignOut");
        signOut.GetComponent<ButtonControl>().mIsClickFlagUsed = true;
        MakeGhostButton("SceneMenuMain");
        TestWorld.Make<MenuOnlineControl>("MenuOnlineControl");
        TestWorld.RunFrames(1);
        // The current game name is still "Global" once the online menu control has started.
        Assert.Equal("Global", Players.GetCurrentGameName());

        signOut.onClick.Invoke();
        TestWorld.RunFrames(5);

        Assert.Equal("SceneMenuMain", SceneManager.GetActiveScene().name);
        Assert.False(Net.IsLoggedIn());
        // After sign-out, a leaderboard request reports failure at once, checked here without
        // TakeResult.
        Net.Request(RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, "Global");
        Assert.True(Net.IsRequestStatusRetrievedAndReset(RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, RequestStatus.REQUEST_STATUS_FAIL));
        Assert.DoesNotContain("Exception", GetNewErrors());
    }

    [Fact]
    public void ASignInFromEuropeSetsTheRegionAndUploadsGoToTheEuropeanBoard()
    {
        Reset();
        // The continent is read from this environment variable during sign-in, so it must be set
        // before SignIn.
        Environment.SetEnvironmentVariable("PLAYFAB_CONTINENT", "EU");

        Assert.True(SignIn("Ann", "", "secret1"));
        Upload("Global", 300);

        Assert.Equal(ScoreManager.RegionType.REGION_TYPE_EUROPE, Players.GetCurrentRegion());
        // The upload used the game name "Global", yet the score shows up on the European board.
        Assert.True(GetLeaderboard("LEADERBOARD_EUROPE"));
        Assert.Equal(300, Scores.GetScoreEntry(0).GetScore());
    }

    [Fact]
    public void EveryContinentMapsToItsRegionAndNoneToNoRegion()
    {
        Reset();
        Dictionary<string, ScoreManager.RegionType> regions = new Dictionary<string, ScoreManager.RegionType>
        {
            { "AS", ScoreManager.RegionType.REGION_TYPE_ASIA },
            { "NA", ScoreManager.RegionType.REGION_TYPE_NORTH_AMERICA },
            { "SA", ScoreManager.RegionType.REGION_TYPE_SOUTH_AMERICA },
            { "OC", ScoreManager.RegionType.REGION_TYPE_OCEANIA },
            { "AF", ScoreManager.RegionType.REGION_TYPE_AFRICA },
            { "AN", ScoreManager.RegionType.REGION_TYPE_ANTARCTICA },
            { "", ScoreManager.RegionType.REGION_TYPE_NONE }
        };
        // Signing in again with the same nickname and password succeeds on every pass. An empty
        // code maps to no region.
        foreach (KeyValuePair<string, ScoreManager.RegionType> region in regions)
        {
            Environment.SetEnvironmentVariable("PLAYFAB_CONTINENT", region.Key);
            Assert.True(SignIn("Ann", "", "secret1"));
            Assert.Equal(region.Value, Players.GetCurrentRegion());
        }
    }

    [Fact]
    public void AnOnlineAnswerUploadsTheRunningScoreAndAMissEndsThePack()
    {
        Reset();
        QuestionGroupManager questionGroups = Singleton<QuestionGroupManager>.GetInstance();
        Assert.True(SignIn("Ann", "", "secret1"));
        Players.SetCurrentGameName("Global");
        Players.AddPlayer();
        questionGroups.CreateQuestionPackChallenge(5);
        // Setting the prize to 200 makes the next correct answer worth 200.
        Scores.SetCurrentScorePrize(200);

        Players.AddScoreToCurrentPlayer(true, 1f, 10f);
        // Of the five questions, four remain besides the current one after a correct answer. The
        // board already shows 200, so an answer given while signed in uploads the running score.
        Assert.Equal(4, questionGroups.GetNumberOfQuestionsLeftBesidesOfCurrent());
        Assert.True(GetLeaderboard("Global"));
        Assert.Equal(200, Scores.GetScoreEntry(0).GetScore());

        Players.AddScoreToCurrentPlayer(false, 1f, 10f);
        // A miss while signed in ends the pack, leaving zero questions.
        Assert.Equal(0, questionGroups.GetNumberOfQuestionsLeftBesidesOfCurrent());
    }

    [Fact]
    public void AnOfflineMissKeepsThePackAndALeaderboardNobodyScoredOnFails()
    {
        Reset();
        QuestionGroupManager questionGroups = Singleton<QuestionGroupManager>.GetInstance();
        Players.SetCurrentGameName("Global");
        Players.AddPlayer();
        questionGroups.CreateQuestionPackChallenge(5);

        Players.AddScoreToCurrentPlayer(false, 1f, 10f);
        // Offline, a miss leaves four questions, so the pack goes on.
        Assert.Equal(4, questionGroups.GetNumberOfQuestionsLeftBesidesOfCurrent());

        Assert.True(SignIn("Ann", "", "secret1"));
        // Nothing was uploaded to "Global" before the sign-in, so retrieval fails and logs its
        // error.
        Assert.False(GetLeaderboard("Global"));
        Assert.Contains("ERROR: Leaderboard Retrieval Failed.", TestWorld.GetErrorLog());
    }
}

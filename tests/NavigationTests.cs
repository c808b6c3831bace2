/*
 * Tests for scene changes through ButtonControl, click locking, joystick navigation with
 * NavigationManager, the multiplayer menus, the rank display and some timed behaviour, driven
 * through TestWorld, Host and the Input setters. Objects are built by hand, often in Host's
 * scene-loaded callback so every scene that loads gets its buttons again. Time moves only through
 * RunFrames and RunSeconds, so assertions sit just before and after a timing edge. Static fields
 * that game classes keep are put back by reflection before the tests that read them, and most
 * clicks invoke onClick directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class NavigationTests
{
    private static string GetSceneName() { return SceneManager.GetActiveScene().name; }

    private static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>
    /// Invoking onClick skips Button.OnPointerClick and its interactable check, so any refusal seen
    /// in these tests comes from the listeners.
    /// </summary>
    private static void Click(string name) { Find<Button>(name).onClick.Invoke(); }

    private static void SetStatic(Type type, string fieldName, object value)
    {
        // Only private static fields are found; a wrong name makes GetField return null and
        // SetValue throw.
        type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    // The first run's missing settings file is logged too, so only exceptions out of frames count
    private static void AssertNoScriptException()
    {
        // Matches stack-trace lines such as "at ButtonControl.Update()".
        Assert.DoesNotMatch(@"at \w+\.(Start|Update|OnGUI)\(\)", TestWorld.GetErrorLog());
    }

    private static Button MakeSceneButton(string name, string sceneName, GameObject parent = null)
    {
        Button button = TestWorld.MakeButton(name, parent);
        // Besides scene names, the tests use _BACK, _QUIT and _RELOAD to go back, quit and reload.
        button.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = sceneName;
        return button;
    }

    private static void MakeFader()
    {
        GameObject fader = TestWorld.Make("ImageFader");
        // Without this fader the next scene loads a frame after the click instead of after the
        // fade, as the no-fader test shows.
        fader.tag = "Fader";
        fader.AddComponent<Image>();
        fader.AddComponent<ScreenFading>();
    }

    [Fact]
    public void AButtonLoadsItsSceneOnceTheFadeEndsSavesLeavingOptionsGoesBackAndQuits()
    {
        TestWorld.ResetWithManagers();
        string settingsPath = Path.Combine(Application.persistentDataPath, "XML", "Settings.xml");
        // Runs on every scene load, so each scene gets a fresh fader and the same three buttons.
        Host.SetSceneLoadedCallback(sceneName =>
        {
            MakeFader();
            MakeSceneButton("ButtonOptions", "SceneMenuOptions");
            MakeSceneButton("ButtonBack", "_BACK");
            MakeSceneButton("ButtonQuit", "_QUIT");
        });
        SceneManager.LoadScene("SceneMenuMain");
        TestWorld.RunSeconds(1.5f);

        // The fade-out takes a second, however many GUI events a frame has
        Click("ButtonOptions");
        // 0.9 s after the click the old scene is still there and 1.1 s after it the new one is,
        // bracketing the one-second fade.
        TestWorld.RunSeconds(0.9f);
        Assert.Equal("SceneMenuMain", GetSceneName());
        TestWorld.RunSeconds(0.2f);
        Assert.Equal("SceneMenuOptions", GetSceneName());
        // Entering options writes no settings; leaving them with Back does, as the check on the
        // same path below shows.
        Assert.False(File.Exists(settingsPath));

        TestWorld.RunSeconds(1.5f);
        Click("ButtonBack");
        TestWorld.RunSeconds(1.2f);
        Assert.Equal("SceneMenuMain", GetSceneName());
        Assert.True(File.Exists(settingsPath));

        TestWorld.RunSeconds(1.5f);
        Click("ButtonQuit");
        TestWorld.RunSeconds(1.2f);
        // The quit shows only as a request Host records.
        Assert.True(Host.IsQuitRequested());
        AssertNoScriptException();
    }

    [Fact]
    public void BackBeforeAnySceneWasLeftQuits()
    {
        TestWorld.ResetWithManagers();
        // A new run: ButtonControl's static initializer runs again, as when the game starts
        DynamicMethod rerunInitializer = new DynamicMethod("RerunInitializer", null, null, typeof(ButtonControl), true);
        // Calling the type initializer through emitted IL, with visibility checks skipped, puts
        // ButtonControl's static fields back to their start values, so no scene left in an earlier
        // test remains to go back to.
        rerunInitializer.GetILGenerator().Emit(OpCodes.Call, typeof(ButtonControl).TypeInitializer);
        rerunInitializer.GetILGenerator().Emit(OpCodes.Ret);
        rerunInitializer.Invoke(null, null);
        MakeSceneButton("ButtonBack", "_BACK");
        TestWorld.RunFrames(1);

        Click("ButtonBack");
        TestWorld.RunFrames(2);
        // With nowhere to go back to, Back requests a quit within two frames.
        Assert.True(Host.IsQuitRequested());
    }

    [Fact]
    public void WithoutFadersTheSceneLoadsNextFrameAndAReloadKeepsTheSceneToGoBackTo()
    {
        TestWorld.ResetWithManagers();
        Host.SetSceneLoadedCallback(sceneName =>
        {
            MakeSceneButton("ButtonRanking", "SceneMenuRanking");
            MakeSceneButton("ButtonReload", "_RELOAD");
            MakeSceneButton("ButtonBack", "_BACK");
        });
        SceneManager.LoadScene("SceneMenuMain");
        TestWorld.RunFrames(1);

        Click("ButtonRanking");
        TestWorld.RunFrames(1);
        // With no fader the scene is in place one frame after the click.
        Assert.Equal("SceneMenuRanking", GetSceneName());
        TestWorld.RunFrames(1);
        Button oldReload = Find<Button>("ButtonReload");
        oldReload.onClick.Invoke();
        TestWorld.RunFrames(2);
        Assert.Equal("SceneMenuRanking", GetSceneName());
        // Unity's overloaded == reports the destroyed button as null, proving the scene was
        // rebuilt; Assert.Null would see the live C# reference.
        Assert.True(oldReload == null);
        Click("ButtonBack");
        TestWorld.RunFrames(2);
        // Back reaches the main menu, not the ranking scene, so the reload was not kept as a scene
        // to go back to.
        Assert.Equal("SceneMenuMain", GetSceneName());
    }

    [Fact]
    public void ClicksAreIgnoredWhileACanvasButtonIsLockedOrFlaggedUnlessEgoistOrGhost()
    {
        TestWorld.ResetWithManagers();
        // Three buttons share one CanvasGroup; the ghost, tagged ButtonGhost, is made outside it.
        GameObject canvas = TestWorld.Make<CanvasGroup>("Canvas").gameObject;
        Button normal = MakeSceneButton("ButtonNormal", "SceneMenuRanking", canvas);
        Button egoist = MakeSceneButton("ButtonEgoist", "SceneMenuOptions", canvas);
        egoist.GetComponent<ButtonControl>().mIsEgoist = true;
        Button flagged = TestWorld.MakeButton("ButtonKid", canvas);
        flagged.GetComponent<ButtonControl>().mIsClickFlagUsed = true;
        Button ghost = MakeSceneButton("ButtonGhostNextScene", "SceneMenuCredits");
        ghost.gameObject.tag = "ButtonGhost";
        TestWorld.RunFrames(1);

        flagged.onClick.Invoke();
        // A button using the click flag records the click instead of loading anything.
        Assert.True(flagged.GetComponent<ButtonControl>().IsClickFlagOn());
        egoist.onClick.Invoke();
        TestWorld.RunFrames(1);
        // While that flag is on, even the egoist's click is ignored and it stays interactable.
        Assert.True(egoist.interactable);

        flagged.GetComponent<ButtonControl>().ResetClickFlag();
        // With the flag off but a canvas button non-interactable, a normal click is ignored; the
        // scene name is still empty because no scene was loaded after the reset.
        flagged.interactable = false;
        normal.onClick.Invoke();
        TestWorld.RunFrames(1);
        Assert.True(normal.interactable);
        Assert.Equal(string.Empty, GetSceneName());

        egoist.onClick.Invoke();
        // The egoist and the ghost are taken despite the locked button, each making itself
        // non-interactable at once.
        Assert.False(egoist.interactable);
        ghost.onClick.Invoke();
        Assert.False(ghost.interactable);
    }

    [Fact]
    public void WhileAButtonIsPressedTheOtherButtonsIgnoreThePointerUntilRelease()
    {
        TestWorld.ResetWithManagers();
        Button pressed = TestWorld.MakeButton("ButtonPlay");
        Button other = TestWorld.MakeButton("ButtonOptions");
        Button locked = TestWorld.MakeButton("ButtonRanking");
        locked.interactable = false;

        // Execute calls the handler on each enabled component that implements it, so
        // ButtonControl's pointer-down runs.
        ExecuteEvents.Execute(pressed.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        Assert.True(pressed.GetComponent<ButtonControl>().enabled);
        // The press disables the ButtonControl of other interactable buttons; the pressed one and
        // the non-interactable one stay enabled.
        Assert.False(other.GetComponent<ButtonControl>().enabled);
        Assert.True(locked.GetComponent<ButtonControl>().enabled);

        ExecuteEvents.Execute(pressed.gameObject, new PointerEventData(null), ExecuteEvents.pointerExitHandler);
        // The pointer leaving the pressed button enables the others again.
        Assert.True(other.GetComponent<ButtonControl>().enabled);
    }

    [Fact]
    public void ValidatedButtonsColourTheirExtraImageAndLockOnClick()
    {
        TestWorld.ResetWithManagers();
        ButtonControl[] controls = new ButtonControl[3];
        for (int i = 0; i < controls.Length; i++)
        {
            GameObject buttonObject = TestWorld.Make<Button>("ButtonChoice" + i).gameObject;
            TestWorld.Make<Image>("ImageExtra", buttonObject);
            // The extra image is made first, so it is child 0, where getColour reads it.
            controls[i] = buttonObject.AddComponent<ButtonControl>();
            controls[i].mIsExtraImageUsed = true;
        }
        controls[0].SetValidationValue(ButtonControl.ValidationValue.VALIDATION_VALUE_HIT);
        controls[1].SetValidationValue(ButtonControl.ValidationValue.VALIDATION_VALUE_MISS);
        controls[1].mIsExtraImageChangedOnClick = true;
        controls[2].SetValidationValue(ButtonControl.ValidationValue.VALIDATION_VALUE_NEUTRAL);
        TestWorld.RunFrames(1);
        Func<int, Color> getColour = i => controls[i].transform.GetChild(0).GetComponent<Image>().color;

        // A neutral button keeps its white extra image and stays clickable.
        controls[2].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Color.white, getColour(2));
        Assert.True(controls[2].GetComponent<Button>().interactable);
        controls[0].GetComponent<Button>().onClick.Invoke();
        // A hit turns orange on click and locks itself; the miss, set to change its image on
        // click, turns red.
        Assert.Equal(new Color(1f, 0.4f, 0f, 1f), getColour(0));
        Assert.False(controls[0].GetComponent<Button>().interactable);
        controls[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new Color(1f, 0f, 0f, 1f), getColour(1));

        controls[0].SetColourForCurrentValidationValue();
        // Asked for its validation colour, the hit turns green; ResetColour makes the image fully
        // clear.
        Assert.Equal(new Color(0f, 0.5f, 0f, 1f), getColour(0));
        controls[0].ResetColour();
        Assert.Equal(Color.clear, getColour(0));
    }

    [Fact]
    public void TheSceneTimerPressesEveryGhostButtonOnceAfterItsDuration()
    {
        TestWorld.ResetWithManagers();
        TestWorld.Make<SceneTimer>("SceneTimer").mSecondsDuration = 1.0f;
        int[] clicks = new int[3];
        for (int i = 0; i < clicks.Length; i++)
        {
            int index = i;
            Button button = TestWorld.MakeButton(i < 2 ? "ButtonGhost" + i : "ButtonPlay");
            button.gameObject.tag = i < 2 ? "ButtonGhost" : "ButtonNormal";
            button.onClick.AddListener(() => clicks[index]++);
        }

        // Nothing is pressed before the 1 s duration; just after it each ButtonGhost-tagged button
        // is pressed once and the ButtonNormal one never, and two more seconds add nothing.
        TestWorld.RunSeconds(0.95f);
        Assert.Equal(new[] { 0, 0, 0 }, clicks);
        TestWorld.RunSeconds(0.1f);
        Assert.Equal(new[] { 1, 1, 0 }, clicks);
        TestWorld.RunSeconds(2f);
        Assert.Equal(new[] { 1, 1, 0 }, clicks);
    }

    private static Image StartNavigation(string sceneName, params string[] joystickNames)
    {
        TestWorld.ResetWithManagers();
        // Navigation is on only while a joystick is named, so passing "Pad" has it on from the
        // first frame.
        Input.SetJoystickNames(joystickNames);
        SceneManager.LoadScene(sceneName);
        TestWorld.Make<EventSystem>("EventSystem");
        // This image is the cursor; tests compare its position with the selected control's.
        return TestWorld.Make<Image>("ImageNavigation");
    }

    private static T MakeNavigable<T>(string name, float y) where T : Selectable
    {
        T selectable = TestWorld.MakeWithText<T>(name);
        selectable.gameObject.AddComponent<NeighbourSet>();
        // A clear outline marks an unselected control; the selected one's outline alpha becomes 1.
        selectable.gameObject.AddComponent<Outline>().effectColor = Color.clear;
        // Distinct heights let the cursor's position tell which control is selected.
        selectable.transform.localPosition = new Vector3(0f, y, 0f);
        return selectable;
    }

    private static Button MakeNavigableButton(string name, float y)
    {
        Button button = MakeNavigable<Button>(name, y);
        button.gameObject.AddComponent<ButtonControl>();
        return button;
    }

    private static void PressDpad(string axisName, float value)
    {
        // Held one frame, released the next: a single step, with no time for the held-direction
        // repeat to start.
        Input.SetAxisRaw(axisName, value);
        TestWorld.RunFrames(1);
        Input.SetAxisRaw(axisName, 0f);
        TestWorld.RunFrames(1);
    }

    private static void Press(string buttonName, int numberOfFrames = 1)
    {
        // A Fire1 press needs more than four frames to become a click, as the first navigation
        // test shows.
        Input.SetButtonDown(buttonName);
        TestWorld.RunFrames(numberOfFrames);
    }

    private static float GetOutlineAlpha(Selectable selectable) { return selectable.GetComponent<Outline>().effectColor.a; }

    [Fact]
    public void TheDpadMovesTheCursorToTheNeighbourAndFire1ClicksIt()
    {
        Image cursor = StartNavigation("SceneMenuMain", "Pad");
        Button play = MakeNavigableButton("ButtonPlay", 10f);
        Button options = MakeNavigableButton("ButtonOptions", -10f);
        // Only the down neighbour is set, so the Horizontal press below leaves the cursor on play.
        play.GetComponent<NeighbourSet>().mDown = options;
        int clicks = 0;
        options.onClick.AddListener(() => clicks++);

        TestWorld.RunFrames(1);
        Assert.True(SingletonMonoBehaviour<NavigationManager>.GetInstance().IsEnabled());
        Assert.Equal(play.transform.localPosition, cursor.transform.localPosition);
        Assert.Equal(1f, GetOutlineAlpha(play));

        PressDpad("Horizontal", 1f);
        Assert.Equal(play.transform.localPosition, cursor.transform.localPosition);
        PressDpad("Vertical", -1f);
        Assert.Equal(options.transform.localPosition, cursor.transform.localPosition);
        Assert.Equal(0f, GetOutlineAlpha(play));
        Assert.Equal(1f, GetOutlineAlpha(options));

        Press("Fire1", 4);
        // Four frames after the press nothing is clicked; two more frames give the click.
        Assert.Equal(0, clicks);
        TestWorld.RunFrames(2);
        Assert.Equal(1, clicks);

        // A press while its panel is not interactable, as while the panel fades out, clicks nothing
        options.transform.SetParent(TestWorld.Make<CanvasGroup>("PanelGUIResponse").transform);
        options.GetComponentInParent<CanvasGroup>().interactable = false;
        Press("Fire1", 6);
        Assert.Equal(1, clicks);
        AssertNoScriptException();
    }

    [Fact]
    public void ChoiceButtonsPressOnlyTheSelectableSetForThem()
    {
        Image cursor = StartNavigation("SceneGameQuiz", "Pad");
        int[] clicks = new int[4];
        Button[] choices = new Button[4];
        for (int i = 0; i < choices.Length; i++)
        {
            int index = i;
            choices[i] = MakeNavigableButton("ButtonChoice" + (i + 1), i * 10f);
            choices[i].onClick.AddListener(() => clicks[index]++);
        }
        TestWorld.RunFrames(1);
        NavigationManager navigationManager = SingletonMonoBehaviour<NavigationManager>.GetInstance();
        navigationManager.SetStartSelectableNameInCurrentScene("ButtonChoice1");
        // Only the C button gets a target, ButtonChoice3, so pressing D clicks nothing.
        navigationManager.SetSelectableNameForChoiceButton(NavigationManager.C_BUTTON_NAME, "ButtonChoice3");
        TestWorld.RunFrames(1);

        Press(NavigationManager.D_BUTTON_NAME, 10);
        Assert.Equal(new[] { 0, 0, 0, 0 }, clicks);
        Press(NavigationManager.C_BUTTON_NAME, 10);
        Assert.Equal(new[] { 0, 0, 1, 0 }, clicks);
        // The press also moves the cursor to the chosen button.
        Assert.Equal(choices[2].transform.localPosition, cursor.transform.localPosition);
    }

    [Fact]
    public void NavigationIsOnOnlyWhileAJoystickIsNamedCheckedOnceASecond()
    {
        // A single empty joystick name counts as no joystick, so navigation starts off.
        Image cursor = StartNavigation("SceneMenuMain", "");
        Button play = MakeNavigableButton("ButtonPlay", 10f);
        NavigationManager navigationManager = SingletonMonoBehaviour<NavigationManager>.GetInstance();

        TestWorld.RunFrames(1);
        Assert.False(navigationManager.IsEnabled());
        Assert.Equal(0f, GetOutlineAlpha(play));

        Input.SetJoystickNames(new[] { "", "Pad" });
        // The names are checked once a second: 0.9 s after a joystick appears navigation is still
        // off, and at 1.1 s it is on with the cursor on play.
        TestWorld.RunSeconds(0.9f);
        Assert.False(navigationManager.IsEnabled());
        TestWorld.RunSeconds(0.2f);
        Assert.True(navigationManager.IsEnabled());
        Assert.True(cursor.enabled);
        Assert.Equal(play.transform.localPosition, cursor.transform.localPosition);

        Input.SetJoystickNames(new string[0]);
        // With no joystick, the next check turns navigation off, hides the cursor and clears the
        // outline.
        TestWorld.RunSeconds(1.1f);
        Assert.False(navigationManager.IsEnabled());
        Assert.False(cursor.enabled);
        Assert.Equal(0f, GetOutlineAlpha(play));
    }

    [Fact]
    public void HoldingTheDpadRepeatsAfterHalfASecondAndStopsAtTheLastNeighbour()
    {
        Image cursor = StartNavigation("SceneMenuMain", "Pad");
        Button[] buttons = new Button[4];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = MakeNavigableButton(i == 0 ? "ButtonPlay" : "Button" + i, -10f * i);
            if (i > 0)
            {
                buttons[i - 1].GetComponent<NeighbourSet>().mDown = buttons[i];
            }
        }
        TestWorld.RunFrames(1);

        Input.SetAxisRaw("Vertical", -1f);
        TestWorld.RunFrames(30);
        // The first step comes at once; 30 frames still fall inside the half-second delay, so no
        // repeat yet.
        Assert.Equal(buttons[1].transform.localPosition, cursor.transform.localPosition);
        TestWorld.RunFrames(10);
        // By 40 frames the delay has passed and one repeat has reached button 2.
        Assert.Equal(buttons[2].transform.localPosition, cursor.transform.localPosition);
        TestWorld.RunSeconds(1f);
        // A further second reaches the last button, where the cursor stays, with only its outline
        // shown.
        Assert.Equal(buttons[3].transform.localPosition, cursor.transform.localPosition);
        Assert.Equal(new[] { 0f, 0f, 0f, 1f }, buttons.Select(GetOutlineAlpha));
    }

    [Fact]
    public void APasswordIsTypedWithTheDpadAndItsLastCharacterShowsForTwoSeconds()
    {
        StartNavigation("SceneMenuLogin", "Pad");
        Button buttonContinue = MakeNavigableButton("ButtonContinue", 0f);
        InputField password = MakeNavigable<InputField>("InputFieldPass", 10f);
        password.contentType = InputField.ContentType.Password;
        // Only A, B and C can be entered, and the dpad steps through them.
        password.gameObject.AddComponent<CharacterSet>().mValidCharacters = "ABC";
        buttonContinue.GetComponent<NeighbourSet>().mUp = password;
        password.GetComponent<NeighbourSet>().mDown = buttonContinue;
        string endedEdit = null;
        password.onEndEdit.AddListener(text => endedEdit = text);
        NavigationManager navigationManager = SingletonMonoBehaviour<NavigationManager>.GetInstance();
        TestWorld.RunFrames(1);

        PressDpad("Vertical", 1f);
        Press("Fire1");
        PressDpad("Horizontal", 1f);
        PressDpad("Horizontal", 1f);
        PressDpad("Vertical", 1f);
        Assert.Equal("AC", password.text);
        Assert.Equal("C", navigationManager.GetLastPasswordInput());
        // Vertical -1 turns the last character C into A, wrapping round the three valid
        // characters.
        PressDpad("Vertical", -1f);
        Assert.Equal("AA", password.text);
        // Horizontal -1 removes the last character, and the remaining A becomes the last input.
        PressDpad("Horizontal", -1f);
        Assert.Equal("A", password.text);
        Assert.Equal("A", navigationManager.GetLastPasswordInput());
        TestWorld.RunSeconds(1.9f);
        Assert.Equal("A", navigationManager.GetLastPasswordInput());
        TestWorld.RunSeconds(0.2f);
        // The last input clears between 1.9 s and 2.1 s, so it stays shown for two seconds.
        Assert.Equal(string.Empty, navigationManager.GetLastPasswordInput());

        Press("Fire1");
        // Fire1 again ends the edit and hands the text to onEndEdit.
        Assert.Equal("A", endedEdit);
        PressDpad("Vertical", -1f);
        Assert.Equal(1f, GetOutlineAlpha(buttonContinue));
        // Once the edit has ended, Vertical -1 moves to Continue instead of changing the text.
        Assert.Equal("A", password.text);
    }

    private static void BuildMultiPlayerMenus(string sceneName)
    {
        // Used as the scene-loaded callback; it builds the dropdown and menu control of whichever
        // menu loaded, then OK and Cancel.
        if (sceneName == "SceneMenuTypeMultiPlayer")
        {
            TestWorld.MakeWithText<Dropdown>("DropdownTypeMultiPlayer").gameObject.AddComponent<DropdownControl>();
            TestWorld.Make<MenuTypeMultiPlayerControl>("Canvas");
        }
        else
        {
            MakeNavigable<Dropdown>("DropdownNumberOfPlayers", 10f).gameObject.AddComponent<DropdownControl>();
            TestWorld.Make<MenuMultiPlayerControl>("Canvas");
        }
        // Only OK gets a NeighbourSet, so the joystick test can link it up to the dropdown.
        TestWorld.MakeButton("ButtonOK").gameObject.AddComponent<NeighbourSet>();
        TestWorld.MakeButton("ButtonCancel");
    }

    private static PlayerManager StartMultiPlayerMenus(string sceneName)
    {
        TestWorld.ResetWithManagers();
        // The selected indices are static and outlive the menus, as a test below shows, so each
        // test sets them back to 0.
        SetStatic(typeof(MenuTypeMultiPlayerControl), "mDropdownTypeMultiPlayerSelectedIndex", 0);
        SetStatic(typeof(MenuMultiPlayerControl), "mDropdownNumberOfPlayersSelectedIndex", 0);
        Host.SetSceneLoadedCallback(BuildMultiPlayerMenus);
        SceneManager.LoadScene(sceneName);
        TestWorld.RunFrames(1);
        return Singleton<PlayerManager>.GetInstance();
    }

    [Fact]
    public void ChoosingLocalThenThreePlayersSetsUpAThreePlayerGame()
    {
        PlayerManager playerManager = StartMultiPlayerMenus("SceneMenuTypeMultiPlayer");
        ButtonControl buttonOK = Find<ButtonControl>("ButtonOK");
        // Index 0 sends OK to the login scene; index 1 sends it to the multiplayer scene.
        Assert.Equal("SceneMenuLogin", buttonOK.mSceneNameLoadedOnClick);

        Find<Dropdown>("DropdownTypeMultiPlayer").value = 1;
        Assert.Equal("SceneMenuMultiPlayer", buttonOK.mSceneNameLoadedOnClick);
        Click("ButtonOK");
        TestWorld.RunFrames(2);
        Assert.Equal("SceneMenuMultiPlayer", GetSceneName());
        // Options read 2, 3 and 4, so the number of players is the index plus 2: 2 on entry, 3 for
        // index 1.
        Assert.Equal(2, playerManager.GetNumberOfPlayersToBeCreated());

        Dropdown numberOfPlayers = Find<Dropdown>("DropdownNumberOfPlayers");
        Assert.Equal(new[] { "2", "3", "4" }, numberOfPlayers.options.Select(o => o.text));
        numberOfPlayers.value = 1;
        Assert.Equal(3, playerManager.GetNumberOfPlayersToBeCreated());
    }

    [Fact]
    public void TheMultiPlayerChoicesAreKeptWhenTheMenusOpenAgain()
    {
        PlayerManager playerManager = StartMultiPlayerMenus("SceneMenuTypeMultiPlayer");
        Find<Dropdown>("DropdownTypeMultiPlayer").value = 1;
        SceneManager.LoadScene("SceneMenuTypeMultiPlayer");
        TestWorld.RunFrames(1);
        Assert.Equal(1, Find<Dropdown>("DropdownTypeMultiPlayer").value);
        Assert.Equal("SceneMenuMultiPlayer", Find<ButtonControl>("ButtonOK").mSceneNameLoadedOnClick);

        SceneManager.LoadScene("SceneMenuMultiPlayer");
        TestWorld.RunFrames(1);
        Find<Dropdown>("DropdownNumberOfPlayers").value = 2;
        // Overwriting the count shows that reopening the menu applies its kept index again: index
        // 2 gives 4 players.
        playerManager.SetNumberOfPlayersToBeCreated(1);
        SceneManager.LoadScene("SceneMenuMultiPlayer");
        TestWorld.RunFrames(1);
        Assert.Equal(2, Find<Dropdown>("DropdownNumberOfPlayers").value);
        Assert.Equal(4, playerManager.GetNumberOfPlayersToBeCreated());
    }

    [Fact]
    public void TheNumberOfPlayersIsChosenWithTheJoystickAndClicksOnlyOnceOpened()
    {
        PlayerManager playerManager = StartMultiPlayerMenus("SceneMenuMultiPlayer");
        Input.SetJoystickNames(new[] { "Pad" });
        TestWorld.Make<EventSystem>("EventSystem");
        TestWorld.Make<Image>("ImageNavigation");
        Dropdown numberOfPlayers = Find<Dropdown>("DropdownNumberOfPlayers");
        Find<NeighbourSet>("ButtonOK").mUp = numberOfPlayers;
        // Takes the first source found as the interface sound.
        AudioSource interfaceSound = (AudioSource)UnityEngine.Object.FindObjectsOfType(typeof(AudioSource))[0];
        numberOfPlayers.value = 1;
        numberOfPlayers.value = 0;
        // Value changes made by code play no interface sound.
        Assert.False(interfaceSound.isPlaying);
        // Past the once-a-second joystick check, so navigation is on.
        TestWorld.RunSeconds(1.1f);

        PressDpad("Vertical", 1f);
        Press("Fire1");
        PressDpad("Vertical", -1f);
        PressDpad("Vertical", -1f);
        PressDpad("Vertical", -1f);
        PressDpad("Vertical", 1f);
        // Opening with Fire1 and browsing the list leaves the value unchanged; only the next Fire1
        // picks the option.
        Assert.Equal(0, numberOfPlayers.value);
        Press("Fire1");
        Assert.Equal(1, numberOfPlayers.value);
        Assert.Equal(3, playerManager.GetNumberOfPlayersToBeCreated());
        // The pick sets 3 players and plays the interface sound.
        Assert.True(interfaceSound.isPlaying);
    }

    [Fact]
    public void TheRankShowsStarsAndTheKidWarningBlinksUntilAssistedModeIsOn()
    {
        TestWorld.ResetWithManagers();
        // Set back to true and 0 before the control starts, since earlier tests may have changed
        // these statics.
        SetStatic(typeof(RankControl), "mIsFirstScriptInstance", true);
        SetStatic(typeof(RankControl), "mTextKidOpacity", 0f);
        GameObject canvas = TestWorld.Make("Canvas");
        canvas.tag = "Canvas";
        Text rank = TestWorld.Make<Text>("TextRank", canvas);
        Text kid = TestWorld.Make<Text>("TextKid", canvas);
        Text buttonKid = TestWorld.Make<Text>("TextButtonKid", canvas);
        Image imageKid = TestWorld.Make<Image>("ImageKid", canvas);
        canvas.AddComponent<RankControl>();

        TestWorld.RunFrames(1);
        // Rank 0 shows one empty star, and the kid warning text is set but transparent.
        Assert.Equal("☆", rank.text);
        Assert.Equal(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_ASSISTED_MODE), kid.text);
        Assert.Equal(0f, kid.color.a);
        Assert.Equal(0f, imageKid.color.a);
        Assert.Equal(1f, buttonKid.color.a);
        TestWorld.RunSeconds(1f);
        // The kid button text blinks: opaque after the first frame, transparent a second later.
        Assert.Equal(0f, buttonKid.color.a);

        Singleton<ScoreManager>.GetInstance().IncreaseLocalRank();
        Singleton<ScoreManager>.GetInstance().IncreaseLocalRank();
        Singleton<QuestionGroupManager>.GetInstance().SetIsKidModeEnabled(true);
        RankControl.SearchForRankControlComponentsAndUpdateData();
        RankControl.SearchForRankControlComponentsAndSetKidWarningEnabled(true);
        TestWorld.RunSeconds(1f);
        // Two ranks show two filled stars; with kid mode and the warning on, the kid image is
        // opaque and the warning text nearly so.
        Assert.Equal("★★", rank.text);
        Assert.Equal(1f, imageKid.color.a);
        Assert.Equal(0f, buttonKid.color.a);
        Assert.InRange(kid.color.a, 0.94f, 0.96f);
    }

    [Fact]
    public void ABeatWithoutHoldsCountsEachCycleOnceAndStopsAfterTheLast()
    {
        TestWorld.Reset();
        AnimationBeatingTextVersion beat = TestWorld.Make<AnimationBeatingTextVersion>("TextBeating");
        beat.mMaximumNumberOfCycles = 3;

        TestWorld.RunSeconds(2.5f);
        // Two cycles are counted by 2.5 s and the third, the maximum of 3, by 3.5 s.
        Assert.Equal(2, beat.GetNumberOfCyclesPassed());
        TestWorld.RunSeconds(1.0f);
        Assert.Equal(3, beat.GetNumberOfCyclesPassed());
    }

    [Fact]
    public void TheScreenshotKeyWritesAnImageOnlyInTheEditor()
    {
        TestWorld.Reset();
        string folder = Application.dataPath + "/Resources/Images";
        string[] before = Directory.GetFiles(folder, "*.png");
        TestWorld.Make<StartUpObject>("StartUpObject");
        string[] written = new string[0];
        try
        {
            Input.SetKeyDown(KeyCode.PageDown);
            // Outside the editor PageDown writes nothing, so only the second press, with
            // UNITY_EDITOR set, may add the single new PNG.
            TestWorld.RunFrames(1);
            Environment.SetEnvironmentVariable("UNITY_EDITOR", "1");
            Input.SetKeyDown(KeyCode.PageDown);
            TestWorld.RunFrames(1);
            written = Directory.GetFiles(folder, "*.png").Except(before).ToArray();
            Assert.Single(written);
        }
        finally
        {
            // Removes every PNG the test added, leaving the folder as it was before.
            foreach (string file in Directory.GetFiles(folder, "*.png").Except(before))
            {
                File.Delete(file);
            }
        }
    }
}

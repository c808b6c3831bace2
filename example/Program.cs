using UnityEngine;

/// <summary>
/// The host's part of the start: opens the start-up object the way the loading scene holds it,
/// StartUpObject and LoadingControl on one object, and runs frames until every manager exists.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Inactive while its components are added, so both are there when it wakes, as in a scene
        GameObject startUpObject = new GameObject("StartUpObject");
        startUpObject.SetActive(false);
        startUpObject.AddComponent<StartUpObject>();
        startUpObject.AddComponent<LoadingControl>();
        startUpObject.SetActive(true);

        while ((SingletonMonoBehaviour<NavigationManager>.GetInstance() == null) && !Host.IsQuitRequested())
        {
            Host.RunFrame();
        }

        Debug.Log(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU) + ": " + Singleton<QuestionManager>.GetInstance().GetQuestionCount() + " questions, language " + Singleton<ConfigurationManager>.GetInstance().GetLanguageID());
    }
}

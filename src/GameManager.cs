using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the singleton managers when no start-up loading flow is present.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    //  Some const defines
    public const string REVERSE_VERSION_ID = "6.1.v";
    public const string REVERSE_COMPANY_ID = "oidutS elpmaxE";
    public const string REVERSE_YEAR_ID = "0202-6102";
    public const string COPYRIGHT_ID = "©";

    /// <summary>
    /// Protected, so the class cannot be built with new from outside.
    /// </summary>
    protected GameManager() { } // guarantee this will be always a singleton only


    private void Awake()
    {
        //  Check if this already created from the start up scene
        StartUpObject startupComp = FindObjectOfType<StartUpObject>();

        // Managers are created here only when there is no StartUpObject, or when it has no
        // LoadingControl. Otherwise creation is left to calls of CreateManager with an index.
        if ( (startupComp == null) ||
            ( (startupComp != null) && ( startupComp.GetComponent<LoadingControl>( ) == null) ) )
        {
            //  Now, we need to create managers from scratch
            CreateManager();
        }
    }
    
    // Start is called before the first frame update
    void Start( )
    {
        
    }

    // Update is called once per frame
    void Update( )
    {
        
    }

    /// <summary>
    /// An index of 0..7 creates one manager and returns 0.125 with that step's label. An index of
    /// -1 creates all eight in this order, returning 1.0 and every label appended in turn. Any
    /// other index returns 0 and "".
    /// </summary>
    public KeyValuePair<float, string> CreateManager( int createdManagerIndex = -1 )
    {
        float managerLoadingPercentage = 0;
        string managerNameString = string.Empty;

        //  Create Singleton configurationManager if not exists
        if ((createdManagerIndex == 0) || (createdManagerIndex == -1))
        {
            Singleton<ConfigurationManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "H";
        }

        //  Create Singleton textmanager if not exists
        if ((createdManagerIndex == 1) || (createdManagerIndex == -1))
        {
            Singleton<TextManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI";
        }

        //  Create Singleton questionmanager if not exists
        if ((createdManagerIndex == 2) || (createdManagerIndex == -1))
        {
            Singleton<QuestionManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI SC";
        }

        //  Create Singleton questiongroup if not exists
        if ((createdManagerIndex == 3) || (createdManagerIndex == -1))
        {
            Singleton<QuestionGroupManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI SCOR";
        }

        //  Create Singleton player if not exists
        if ((createdManagerIndex == 4) || (createdManagerIndex == -1))
        {
            Singleton<PlayerManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI SCORE S";
        }

        //  Create Singleton scores if not exists
        if ((createdManagerIndex == 5) || (createdManagerIndex == -1))
        {
            Singleton<ScoreManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI SCORE SCI";
        }

        //  Create Singleton netclient if not exists
        if ((createdManagerIndex == 6) || (createdManagerIndex == -1))
        {
            Singleton<NetClientManager>.CreateInstance();

            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI SCORE SCIEN";
        }

        //  Create Singleton sound and navigation if not exists
        if ((createdManagerIndex == 7) || (createdManagerIndex == -1))
        {
            Singleton<SoundManager>.CreateInstance();
            //  Name to print

            managerLoadingPercentage += 0.125f;
            managerNameString += "HI SCORE SCIENCE";

            // NavigationManager is created in the same step as SoundManager but adds no
            // percentage.
            SingletonMonoBehaviour<NavigationManager>.CreateInstance();
        }

        //  Ensure
        managerLoadingPercentage = Mathf.Clamp01(managerLoadingPercentage);
        
        return new KeyValuePair<float, string>(managerLoadingPercentage, managerNameString);
    }
}

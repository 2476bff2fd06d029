/*
 * Runs the end-of-campaign screen for a won or lost game and credits its achievements. Start reads
 * the win flag into m_bIsWin before SetBkg and InitAnimatedSpriteArray, because both branch on it.
 * SetBkg picks side-specific textures and fills the localized title. InitAnimatedSpriteArray
 * clones prefab sprites into m_ASArray with keyframed paths. Update then advances every entry each
 * frame until the skip button resets the game, saves and returns to the title scene.
 */
using UnityEngine;
using System;

public class MNU_End : MonoBehaviour 
{
    public Sprite BkgSprite;
    public Sprite FgSprite;
    public PackedSprite BirdSprite;
    public SuperSprite NorthLoser;
    public SuperSprite SouthLoser;
    public PackedSprite NorthCav;
    public PackedSprite NorthInfFg;
    public PackedSprite NorthInfBkg;
    public PackedSprite SouthCav;
    public PackedSprite SouthInfFg;
    public PackedSprite SouthInfBkg;
    public UIActionBtn SkipButton;
    public SpriteText ST_Title;
    public Camera MainCamera;

    // Private members
    private bool m_bIsWin;
    /// <summary>
    /// Sprites owned by this screen; null until InitAnimatedSpriteArray runs, which is why Update
    /// checks it.
    /// </summary>
    private AnimatedSprite[] m_ASArray;

    /////////////////////////////////////////////////////////////////////
    // MonoBehaviour functions
    /////////////////////////////////////////////////////////////////////
    void Start()
    {            
        GameSingleton.Instance.ManageResolution(true);
        AssetHolder ah = GameSingleton.Instance.AssetHolder;
        GameContext gc = GameSingleton.Instance.gameContext;

        // Must be set before CheckAchievement, SetBkg and InitAnimatedSpriteArray, which all
        // depend on the outcome.
        m_bIsWin = gc.m_EndInfo.bIsWin;
        CheckAchievement(m_bIsWin);
        // Start ambiance stuff
        if (m_bIsWin)
            gc.PlayAmbiance(ah.GameAmbArray[(int)GameAmbiance.GA_Menu]);
        else
            gc.PlayAmbiance(ah.GameAmbArray[(int)GameAmbiance.GA_Defeat]);

        SetBkg();
        InitAnimatedSpriteArray();
        if(SkipButton != null)
        {
            SkipButton.SetValueChangedDelegate(OnSkipPress);
        }
    }

    void Update()
    {
        if(m_ASArray != null)
        {
            foreach(AnimatedSprite animS in m_ASArray)
            {
                if(animS != null)
                    animS.UpdateAnim();
            }
        }
    }

    /////////////////////////////////////////////////////////////////////
    // Private functions
    /////////////////////////////////////////////////////////////////////
    private void SetBkg()
    {
        // Difficulty comes from the player's own side here, while CheckAchievement reads the
        // opposite side for its hard check.
        MapInfo mi = GameSingleton.Instance.GetMapInfo();
        GameContext gc = GameSingleton.Instance.gameContext;
        // N/S
        string cur_ns = (gc.m_EndInfo.ArmySide == ARMY_SIDE.AS_North) ? "N" : "S";

        LangManager lm = LangManager.GetInstance();
        // For month
        int nbMonths = GameSingleton.Instance.GetWarTime();
        // For difficulty
        string diffstr = string.Empty;
        GameDifficulty gdiff = (gc.m_EndInfo.ArmySide == ARMY_SIDE.AS_North)?mi.NorthDifficulty:mi.SouthDifficulty;

        string title = string.Empty;

        if(m_bIsWin)
        {
            if(BkgSprite != null)
            {
                // Builds texture names such as "BKG_Win_N_Back"; a loss uses a single "BKG_Lose_N"
                // or "BKG_Lose_S" image and hides the foreground.
                string ssn = "BKG_Win_"+cur_ns+"_Back";
                Tools.SetSpriteLoadedTexture(BkgSprite, ssn);
            }
            if(FgSprite != null)
            {
                string sfn = "BKG_Win_"+cur_ns+"_Front";
                Tools.SetSpriteLoadedTexture(FgSprite, sfn);
            }
            if(gc.m_EndInfo.ArmySide == ARMY_SIDE.AS_North)
                title = lm.GetString("str_end_north_win");
            else
                title = lm.GetString("str_end_south_win");
        }
        else
        {
            if(BkgSprite != null)
            {
                string sbn = "BKG_Lose_"+cur_ns;
                Tools.SetSpriteLoadedTexture(BkgSprite, sbn);
            }
            if(FgSprite != null)
                FgSprite.gameObject.SetActiveRecursively(false);

            if(gc.m_EndInfo.ArmySide == ARMY_SIDE.AS_North)
                title = lm.GetString("str_end_north_lose");
            else
                title = lm.GetString("str_end_south_lose");
        }
        // The localized title may hold %MONTHS% and %GRADE% placeholders; both are replaced after
        // the win/lose text is chosen.
        title = title.Replace("%MONTHS%", nbMonths.ToString());

        // A difficulty outside the three listed cases leaves diffstr empty, so %GRADE% is removed
        // from the title.
        switch(gdiff)
        {
        case GameDifficulty.GDiff_Easy:
            diffstr = lm.GetString("str_grade_easy");
            break;
        case GameDifficulty.GDiff_Medium:
            diffstr = lm.GetString("str_grade_medium");
            break;
        case GameDifficulty.GDiff_Hard:
            diffstr = lm.GetString("str_grade_hard");
            break;
        }
        title = title.Replace("%GRADE%", diffstr);
        // Modify end panel title
        if(ST_Title != null)
            ST_Title.Text = title;     
    }

    private void InitAnimatedSpriteArray()
    {
        GameContext gc = GameSingleton.Instance.gameContext;
        ARMY_SIDE army = gc.m_EndInfo.ArmySide;
        // A single AnimKey is filled in again for each keyframe and passed to AddKeyFrame on every
        // loop pass.
        AnimKey ak = new AnimKey();
        ak.bVisible = true;
        ak.fStartScale = 1.0f;
        ak.fEndScale = 1.0f;
        ak.mapAudio = MapAudio.Aud_Count;

        if(m_bIsWin)
        {
            // for victory animations
            int nbAS = 12;
            m_ASArray = new AnimatedSprite[nbAS];
            for(int i=0;i<nbAS;i++)
            {
                m_ASArray[i] = new AnimatedSprite();
                // i%3 cycles cavalry, foreground infantry and background infantry, so 12 sprites
                // give four of each; base durations of 20, 40 and 50 seconds, jittered by ±5, make
                // the layers cross at different speeds.
                switch(i%3)
                {
                    case 0: // Cavalrymen
                        m_ASArray[i].m_Ps = Instantiate((army==ARMY_SIDE.AS_North)?NorthCav:SouthCav) as PackedSprite;
                        ak.fDuration = 20.0f+UnityEngine.Random.Range(-5.0f,5.0f);
                        break;
                    case 1: // Fg Infantryman
                        m_ASArray[i].m_Ps = Instantiate((army==ARMY_SIDE.AS_North)?NorthInfFg:SouthInfFg) as PackedSprite;
                        ak.fDuration = 40.0f+UnityEngine.Random.Range(-5.0f,5.0f);
                        break;
                    case 2: // Bkg Infantryman
                        m_ASArray[i].m_Ps = Instantiate((army==ARMY_SIDE.AS_North)?NorthInfBkg:SouthInfBkg) as PackedSprite;
                        ak.fDuration = 50.0f+UnityEngine.Random.Range(-5.0f,5.0f);
                        break;
                }

                if(MainCamera != null)
                    m_ASArray[i].m_Ps.transform.parent = MainCamera.transform;

                ak.nAnimId = 0;
                // Keeps the prefab's y and z and replaces only x, so each soldier runs from
                // somewhere in [-1400,-800] to [800,1400], e.g. a start of -1100 and an end of
                // 1200.
                ak.vStart = ak.vEnd = m_ASArray[i].m_Ps.transform.position;
                ak.vStart.x = -800.0f+UnityEngine.Random.Range(-600.0f,0.0f);
                ak.vEnd.x = 800.0f+UnityEngine.Random.Range(0.0f,600.0f);
                m_ASArray[i].AddKeyFrame(ak);
                m_ASArray[i].PlayAnim(true);
            }            
        }
        else
        {
            // Lose
            int nbBirds = 10;
            int nbAS = 1 + nbBirds;
            m_ASArray = new AnimatedSprite[nbAS];
            m_ASArray[0] = new AnimatedSprite();
            m_ASArray[0].m_Ss = Instantiate((army==ARMY_SIDE.AS_North)?NorthLoser:SouthLoser) as SuperSprite;
            if(MainCamera != null)
                m_ASArray[0].m_Ss.transform.parent = MainCamera.transform;
            // The loser sprite gets one 10-second keyframe whose start and end are the same, so it
            // plays its animation in place.
            ak.fDuration = 10.0f;
            ak.nAnimId = 0;
            ak.vStart = ak.vEnd = m_ASArray[0].m_Ss.transform.position;
            m_ASArray[0].AddKeyFrame(ak);
            m_ASArray[0].PlayAnim(true);


            // For birds
            for(int i=0;i<nbBirds;i++)
            {
                m_ASArray[1+i] = new AnimatedSprite();
                m_ASArray[1+i].m_Ps = Instantiate(BirdSprite) as PackedSprite;
                if(MainCamera != null)
                    m_ASArray[1+i].m_Ps.transform.parent = MainCamera.transform;

                Vector3 pos3 = m_ASArray[1+i].m_Ps.transform.position;
                pos3.x = UnityEngine.Random.Range(-512.0f,0.0f);
                pos3.y = UnityEngine.Random.Range(0.0f,384.0f);
                // Five keyframes chain random points in x [-512,0], y [0,384]; each segment starts
                // where the previous one ended.
                for(int kf=0;kf<5;kf++)
                {
                    // From pos to pos3
                    ak.vStart = pos3;
                    pos3.x = UnityEngine.Random.Range(-512.0f,0.0f);
                    pos3.y = UnityEngine.Random.Range(0.0f,384.0f);
                    ak.vEnd = pos3;
                    // Animation 0 is used when the bird moves upward, 1 otherwise.
                    ak.nAnimId = (ak.vEnd.y>ak.vStart.y)?0:1;
                    Vector2 dp = ak.vEnd-ak.vStart;
                    // Duration scales with distance at 100 units per second, e.g. a 300-unit hop
                    // lasts 3 seconds; the Vector2 conversion ignores z.
                    ak.fDuration = dp.magnitude/100.0f;
                    m_ASArray[1+i].AddKeyFrame(ak);
                }

                // Replaces the first key's start with the last end point, closing the five
                // segments into a loop; the point chosen before the loop is not used again.
                m_ASArray[1+i].m_KeyArray[0].vStart = pos3;
                

                m_ASArray[1+i].PlayAnim(true);
            }
        }
    }

    /// <summary>
    /// Resets the game state before saving, so the saved data holds a new game when the title scene
    /// loads.
    /// </summary>
    private void OnSkipPress(IUIObject obj)
    {
        GameSingleton gs = GameSingleton.Instance;
        gs.SetNewGame();
        gs.Save();
        gs.LoadScene("Title");
    }

    private void CheckAchievement(bool bWin)
    {
        GameSingleton gs = GameSingleton.Instance;
        GameContext gc = gs.gameContext;
        MapInfo mi = gs.GetMapInfo();
        ARMY_SIDE army = gc.m_EndInfo.ArmySide;
        // Counts as hard when the opposing side's difficulty is GDiff_Hard.
        bool bHard = (((army==ARMY_SIDE.AS_North)?mi.SouthDifficulty:mi.NorthDifficulty)==GameDifficulty.GDiff_Hard);
        if(bWin)
        {
            gs.AddAchievement(GameCenterAchievement.GC_GameWon,1);

            if(bHard)
                gs.AddAchievement(GameCenterAchievement.GC_HardGameWon,1);

            if(army==ARMY_SIDE.AS_North)
                gs.AddAchievement(GameCenterAchievement.GC_NorthGameWon,1);
            else
                gs.AddAchievement(GameCenterAchievement.GC_SoutGameWon,1);


            // Packs side and difficulty into one value: North adds 0 and South adds 3 to the
            // difficulty's integer value, e.g. a value of 1 gives 1 for North and 4 for South.
            int dif = ((army==ARMY_SIDE.AS_North)?0:3) + (int)((army==ARMY_SIDE.AS_North)?mi.NorthDifficulty:mi.SouthDifficulty);
            gs.AddAchievement(GameCenterAchievement.GC_DifficultyWon, dif);
        }

        // Runs on wins and losses: it adds 1 only for a win counted as hard, and every other
        // outcome passes -1.
        gs.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, (bWin&&bHard)?1:-1);
    }

}

/*
 * Builds the decor layer of a battle map and answers questions about it during play. The
 * constructor loads the map's data file, which it picks from the battle map id. It then sets the
 * background texture and the looping ambiance, and creates the props, the optional river and the
 * bridges under the parent transform. Movement code asks it about props and the river (MoveTo,
 * RectMoveTo, ComputeBlockMask), and routes units across the river through bridge gates
 * (GetRiverSide, ComputeBridgeTarget). Resolve checks shots against props and breakable bridges,
 * and SetFall registers fall animations that Update plays and then removes. All queries share the
 * prop, river and bridge fields, and Destroy nulls them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class BattleField
{
    /// <summary>
    /// Edge codes passed to IsAvailableWay. ComputeBlockMask passes only the first four; EDGE_VERT
    /// and EDGE_HOR serve only as goto targets inside that method's switch.
    /// </summary>
    const int EDGE_LEFT = 0;
    const int EDGE_RIGHT = 1;
    const int EDGE_UP = 2;
    const int EDGE_DOWN = 3;
    const int EDGE_VERT = 4;
    const int EDGE_HOR = 5;

    /// <summary>
    /// Depth given to craters spawned by Resolve; explosion effects are placed 700 below it.
    /// </summary>
    const int CRATER_Z = 1400;

    /// <summary>
    /// Battlefield Attributes
    /// </summary>
 #region attributes

    private BattlefieldInfo m_BFInfo;
    /// <summary>
    /// Sprite supplied by the caller. LoadTexture swaps its texture and adds both audio sources to
    /// its game object.
    /// </summary>
    private Sprite m_BackgroundSprite;
    /// <summary>
    /// Crater sprites spawned by Resolve, kept only so that Destroy can remove them.
    /// </summary>
    private List<PackedSprite> m_CraterList = new List<PackedSprite>();
    /// <summary>
    /// Props are appended only when their prefab id is in range, so an index here can differ from
    /// the index in the map data. It is also the prop id that RectMoveTo reports and that
    /// ComputeBlockMask and IsAvailableWay expect.
    /// </summary>
    private Props[] m_PropsArray;
    /// <summary>
    /// River sprite instance; m_River is the River component found on it.
    /// </summary>
    private PackedSprite m_RiverPS;
    private River m_River;
    /// <summary>
    /// Same length as the map's bridge id list, with null slots where an id had no prefab, so every
    /// reader checks for null.
    /// </summary>
    private Bridge[] m_BridgeArray;
    /// <summary>
    /// Fall animations added by SetFall. It starts empty rather than null so that Update can read
    /// its Length.
    /// </summary>
    private AnimatedSprite[] m_ASpriteArray = new AnimatedSprite[0];
    /// <summary>
    /// One-shot effects go through m_MapAudioSrc; the looping map ambiance goes through
    /// m_MapAmbAudioSrc.
    /// </summary>
    private AudioSource m_MapAudioSrc;
    private AudioSource m_MapAmbAudioSrc;
    /// <summary>
    /// Parent for every sprite this class spawns; positions written to spawned sprites are local to
    /// it.
    /// </summary>
    private Transform m_ParentTransform;
    #endregion

    /// <summary>
    ///  StartUp / Destroy
    /// </summary>
 #region StartUp/Destroy

    public BattleField(Sprite bkg,Transform PT)
    {
         m_ParentTransform = PT;
         GameContext  gc     = GameSingleton.Instance.gameContext;
         GameConfig   conf   = GameSingleton.Instance.gameConfig;
         AssetHolder  asst   = GameSingleton.Instance.AssetHolder;
        
         // Starts the first shared game ambiance clip; the map-specific loop is started separately
         // in LoadTexture.
         GameSingleton.Instance.gameContext.PlayAmbiance(asst.GameAmbArray[0]);

         // The map id times ten is formatted to at least two digits, e.g. id 3 gives "30", id 0
         // gives "00", id 12 gives "120".
         string path    = string.Format("{0:00}",gc.BattleMapId*10);

         m_BFInfo = new BattlefieldInfo();

         // For map id 3 this loads "BattleField/Battle_30".
         m_BFInfo.loadFromFile("BattleField/Battle_"+path);

         m_BackgroundSprite = bkg;

          // The order matters: every Init step reads m_BFInfo, and LoadTexture also needs
          // m_BackgroundSprite, so both are set first.
          LoadTexture();

          InitProps();

          InitRiver();

          InitBridge();
    }

    public void Update()
    {
        // Anims Updates
        if(m_ASpriteArray.Length!=0)
        {
            // i advances only when the animation at i is still running. A finished one is
            // destroyed and replaced by the last element, so slot i is tested again. For example,
            // in [A,B,C], if A ends the array becomes [C,B] and C is checked next. Element order
            // is not kept.
            for(int i=0;i<m_ASpriteArray.Length;)
            {
                if(m_ASpriteArray[i].UpdateAnim()==AnimReturn.Anim_End)
                {
                  
                  // When the finished entry is not the last one, the last entry moves into its
                  // slot before the tail is cut off.
                  if(i!=(m_ASpriteArray.Length-1))
                  {
                      m_ASpriteArray[i].Destroy();
                      m_ASpriteArray[i] = m_ASpriteArray[m_ASpriteArray.Length-1];
                      m_ASpriteArray[m_ASpriteArray.Length-1] = null;
                  }
                  else
                  {
                     // The finished entry is already last, so it only needs clearing.
                     m_ASpriteArray[i].Destroy();
                     m_ASpriteArray[i]=null;
                  }
                 
                  // Drops the tail slot, which is now either null or a duplicate of the moved
                  // entry.
                  System.Array.Resize(ref m_ASpriteArray,m_ASpriteArray.Length-1);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Removes every spawned object and nulls the fields. Update, the query methods and Resolve
    /// must not be called afterwards, because they read these fields without null checks.
    /// </summary>
    public void Destroy()
    {
        #region Destroy_Props
        // Only the prop sprites' game objects are destroyed; the Props wrappers are just released.
        if(m_PropsArray!=null)
        {
            for(int i=0;i<m_PropsArray.Length;i++)
            {
                if(m_PropsArray[i]!=null)
                {
                    if(m_PropsArray[i].m_Ps !=null)
                        GameObject.Destroy(m_PropsArray[i].m_Ps.gameObject);

                    m_PropsArray[i] = null;
                }
            }
            m_PropsArray = null;
        }
        #endregion
        
        #region Destroy_River
        if(m_RiverPS!=null)
        {
            GameObject.Destroy(m_RiverPS.gameObject);
            m_RiverPS = null;
        }
        #endregion

        #region Destroy_Bridges

        if(m_BridgeArray!=null)
        {
            for(int i=0;i<m_BridgeArray.Length;i++)
            {
                if(m_BridgeArray[i] != null)
                {
                    m_BridgeArray[i].Destroy();
                    m_BridgeArray[i] = null;
                }
            }
            m_BridgeArray = null;
        }
        #endregion
        

        #region Destroy_Craters
        // Craters are destroyed individually before the list itself is cleared and nulled below.
        foreach(PackedSprite Ps in m_CraterList)
        {
            if(Ps!=null)
              GameObject.Destroy(Ps.gameObject);
        }
        #endregion

        // Fall animations still running are destroyed here rather than waiting for Update to end
        // them.
        for(int i=0;i<m_ASpriteArray.Length;i++)
        {
            m_ASpriteArray[i].Destroy();
            m_ASpriteArray[i] = null;
        }
        
        m_ASpriteArray  = null;

        m_CraterList.Clear();
        m_CraterList = null;

        m_BFInfo.Destroy();
        m_BFInfo = null;

        m_BackgroundSprite = null;

        // The River component gets its own Destroy call, separate from the river sprite's game
        // object, which was destroyed above.
        if(m_River!=null)
            m_River.Destroy();
        m_River = null;
    }

    #endregion

#region Init

    private void LoadTexture()
    {
        // The texture name comes from the map data. If the resource is missing, the background
        // keeps whatever texture it already had.
        Texture bkg_texture = Resources.Load("Textures/Battle/Background/"+m_BFInfo.sBkgName) as Texture;

        if(bkg_texture!=null)
        {
            m_BackgroundSprite.gameObject.renderer.material.mainTexture = bkg_texture;
            // The UVs span the whole texture.
            m_BackgroundSprite.SetUVs(new Rect(0, 0, 1, 1));
        }
        
        // Two sources are added on each call, one for PlaySfx and one for the looping ambiance.
        m_MapAudioSrc    = m_BackgroundSprite.gameObject.AddComponent<AudioSource>();
        m_MapAmbAudioSrc = m_BackgroundSprite.gameObject.AddComponent<AudioSource>();


        if(m_MapAmbAudioSrc !=null)
        {
            
            BattleAssetHolder bat = BattleSingleton.Instance.AssetHolder;
            GameContext        gc = GameSingleton.Instance.gameContext;
            int clip_id          = -1;
            
            // Maps the battle map id to an ambiance slot: ids 1 and 5 use slot 0, ids 3 and 4 slot
            // 1, id 0 slot 2, id 2 slot 3. Any other id gets -1, which means no ambiance.
            switch(gc.BattleMapId)
            {
                default:
                    clip_id = -1;
                break;
                case 1:
                case 5:
                    clip_id = 0;
                break;
                case 3:
                case 4:
                    clip_id = 1;
                break;
                case 0:
                    clip_id = 2;
                break;
                
                case 2:
                    clip_id = 3;
                break;
            }

            // Guards the slot against the array bounds and a null clip, so a short or sparse
            // ambiance array only silences the map.
            if(clip_id>=0 && clip_id<bat.BattleAmbArray.Length && bat.BattleAmbArray[clip_id] !=null)
            {
                m_MapAmbAudioSrc.clip = bat.BattleAmbArray[clip_id];
                m_MapAmbAudioSrc.loop = true;
                m_MapAmbAudioSrc.Play();
            }   
            
        }
    }

    private void PlaySfx(AudioClip clip)
    {
         if(m_MapAudioSrc!=null)
         {
            // The volume is re-read from the saved options before every sound, so a changed
            // setting applies to the next effect.
            m_MapAudioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
            m_MapAudioSrc.PlayOneShot(clip); 
         }
    }

    private void InitProps()
    {
        BattleAssetHolder Bat = BattleSingleton.Instance.AssetHolder;
     
        m_PropsArray = new Props[0];
        
        for(int i=0;i<m_BFInfo.PropsArray.Length;i++)
        {
            // Prop ids past the end of the prefab array are skipped, and no Props entry is created
            // for them.
            if(m_BFInfo.PropsArray[i].nPropId < Bat.BattlePropsArray.Length)
            {
                
                PackedSprite Ps = GameObject.Instantiate(Bat.BattlePropsArray[m_BFInfo.PropsArray[i].nPropId]) as PackedSprite;

                // The prefab's local scale is captured before reparenting and restored afterwards,
                // so it survives the move under the parent.
                Vector3 vscale   = Ps.transform.localScale;
                Tools.SetParentCamera(Ps.gameObject,m_ParentTransform.gameObject);
                Ps.transform.localScale = vscale;
                // The position comes from the map data and is local to the parent transform.
                Ps.transform.localPosition = (Vector3)m_BFInfo.PropsArray[i].vPos;
                

                // The array grows by one slot per accepted prop.
                int size = m_PropsArray.Length;
                System.Array.Resize<Props>(ref m_PropsArray,size+1);

                m_PropsArray[size] = new Props(Ps);
            }
        }
    }

    private void InitRiver()
    {
        BattleAssetHolder Bat = BattleSingleton.Instance.AssetHolder;

        // -1 means the map has no river; out-of-range ids are also ignored, which leaves m_RiverPS
        // and m_River null.
        if(m_BFInfo.nRiverId!=-1 && m_BFInfo.nRiverId < Bat.RiverPrefabArray.Length)
        {

            m_RiverPS = GameObject.Instantiate(Bat.RiverPrefabArray[m_BFInfo.nRiverId]) as PackedSprite;

            if(m_ParentTransform!=null)
            {
                // Setting transform.parent keeps the world position, so the prefab's local scale
                // and position are saved and written back to keep its authored layout relative to
                // the new parent.
                Vector3 vscale   = m_RiverPS.transform.localScale;
                Vector3 vpos     = m_RiverPS.transform.localPosition;
                m_RiverPS.transform.parent = m_ParentTransform;
                m_RiverPS.transform.localScale = vscale;
                m_RiverPS.transform.localPosition = vpos;
            }

            // Runs after positioning, because the river rectangle is derived from the sprite's
            // local position.
            SetRiverInfo();
        }
    }
    
    private void InitBridge()
    {
        // A null id list means no bridges, and m_BridgeArray then stays null; the readers below
        // allow for that.
        if(m_BFInfo.nBridgeArrayId!=null)
        {
            BattleAssetHolder Bat = BattleSingleton.Instance.AssetHolder;

            m_BridgeArray = new Bridge[m_BFInfo.nBridgeArrayId.Length];
            for(int i=0;i<m_BridgeArray.Length;i++)
            {
                if(m_BFInfo.nBridgeArrayId[i] < Bat.BridgePrefabArray.Length)
                {
                    // Instantiated bridges keep their prefab's local placement; unlike props, the
                    // map data supplies no position for them.
                    m_BridgeArray[i] = GameObject.Instantiate(Bat.BridgePrefabArray[m_BFInfo.nBridgeArrayId[i]]) as Bridge;
                    
                    if(m_ParentTransform!=null)
                    {
                        Vector3 vscale   = m_BridgeArray[i].transform.localScale;
                        Vector3 vpos     = m_BridgeArray[i].transform.localPosition;
                        m_BridgeArray[i].transform.parent = m_ParentTransform;
                        m_BridgeArray[i].transform.localScale = vscale;
                        m_BridgeArray[i].transform.localPosition = vpos;

                    }
                }
            }
        }
    }

    private void SetRiverInfo()
    {
        if(m_RiverPS!=null)
        {
            // m_River takes the River component of the river sprite; the lines below write its
            // texture rectangle.
            m_River = m_RiverPS.gameObject.GetComponent<River>();
            
            // The rectangle gets a fixed size, while its origin is taken from the sprite.
            m_River.m_TextureRect.width = 512;
            m_River.m_TextureRect.height= 768;
            // The origin is the sprite position minus half the sprite size; e.g. a 512x768 sprite
            // at (100,50) gives (-156,-334).
            m_River.m_TextureRect.x     = m_RiverPS.transform.localPosition.x - m_RiverPS.width/2;
            m_River.m_TextureRect.y     = m_RiverPS.transform.localPosition.y - m_RiverPS.height/2;    
        }
    }
    #endregion

#region Interactions

    /// <summary>
    /// Every prop may adjust vTgt in turn, and the last prop that returns a non-normal reaction
    /// decides the result.
    /// </summary>
    public MapReactor MoveTo(Vector3 vPos,ref Vector3 vTgt)
    {
       MapReactor MpR = MapReactor.MapR_Normal;

       for(int i=0;i<m_PropsArray.Length;i++)
       {
            MapReactor tmp = m_PropsArray[i].MoveTo(vPos,ref vTgt);
            if(tmp!=MapReactor.MapR_Normal)
                MpR = tmp;
       }
       return MpR;
    }
    // final rect is the local rect
    // this function aims to find the collisions with the battlefield decors
    
    public MapReactor RectMoveTo(ref Rect finalRect, ref int nId)
    {
        // Retries the River lookup when it is still null; it stays null on maps without a river
        // sprite.
        if(m_River == null)
        {
            SetRiverInfo();
        }

        MapReactor MpR = MapReactor.MapR_Normal;
        MapReactor tmp = MapReactor.MapR_Normal;
        // MpR ends as the last non-normal prop reaction, and nId as the index of the last prop
        // that blocks. nId is left untouched when no prop blocks.
        for (int i = 0; i < m_PropsArray.Length; i++)
        {
            tmp = m_PropsArray[i].RectMoveTo(ref finalRect);
            if (tmp != MapReactor.MapR_Normal)
            {
                if (tmp == MapReactor.MapR_Block)
                {
                    nId = i;
                }
                MpR = tmp;
            }
        }

        //second test
        Vector2 vCenter = new Vector2(finalRect.x + finalRect.width / 2, finalRect.y);
        // Safety is on, so a point on an unsafe part of a bridge can be moved to a safe point. Any
        // river or bridge result replaces the props' result.
        tmp = ResolveTheRiver(ref vCenter,true);
        if (tmp != MapReactor.MapR_Normal)
        {
            // Only the adjusted y is copied back into the rectangle; the x shift from the
            // safe-point search is dropped.
            finalRect.y = vCenter.y;
            return tmp;
        }

        return MpR;
    }

    /// <summary>
    /// Bridges are tested before the river, so a point on a safe bridge part is never reported dead
    /// even when it lies inside the river area.
    /// </summary>
    public MapReactor ResolveTheRiver(ref Vector2 vPos, bool bSafety)
    {
        if(m_BridgeArray!=null)
        {
            for (int i=0;i<m_BridgeArray.Length;i++)
            {
                if(m_BridgeArray[i] != null)
                {
                    OnBridgeState bridgeState = m_BridgeArray[i].IsOnBridge(vPos);
                    if(bridgeState == OnBridgeState.Bri_OnSafe)
                    {
                        return MapReactor.MapR_OnBridge;
                    }
                    else if (bridgeState == OnBridgeState.Bri_OnNoSafe && bSafety == true)
                    {
                        if (m_BridgeArray[i].GetSafeNearestPoint(ref vPos) == true)
                            return MapReactor.MapR_OnUnsafeBridge;
                    }
                }
            }
        }

        // Returns MapR_Dead only when a River exists and holds the point; maps without a river
        // always give MapR_Normal here.
        if(m_River!=null)
        {
            if(m_River.IsInRiver(vPos) == true)
                return MapReactor.MapR_Dead;
        }
        return MapReactor.MapR_Normal;
    }
    
    public bool Resolve(ref ShotContainer Sc)
    {
        // Set when any shot in this call hits a breakable bridge, and returned at the end.
        bool bWasBridge = false;

        int nBridgeLen = m_BridgeArray!=null? m_BridgeArray.Length:0;
                
        for (int i = 0; i < Sc.m_BattleShotArray.Length; i++)
        {
            // Shots whose resistance is already zero are skipped entirely.
            if (Sc.m_BattleShotArray[i].m_Infos.fResistance != 0)
            {
                bool bIsOk = true;
                
                for (int j = 0; j < m_PropsArray.Length; j++)
                {
                    if (m_PropsArray[j] != null)
                    {
                        Rect rRect = m_PropsArray[j].m_RectInfos;
                        // Neutral-side shots are tested against every prop. Other shots pass the
                        // random test only when Range(0,50) gives 0, a 1 in 50 chance per prop.
                        bool bFlagFarest = Sc.m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral;
                        bool bIsShooted = UnityEngine.Random.Range(0, 50) <= 0;
                        if (bIsShooted || bFlagFarest)
                        {
                            if (Tools.IsRectIntersection(ref Sc.m_BattleShotArray[i].m_Rect, rRect, false))
                            {
                                Debug.Log("#### Shoot on decor ");    
                            // Non-neutral shots lose their resistance on a decor hit; neutral ones
                            // keep it but are still marked ended.
                            if(Sc.m_BattleShotArray[i].m_Infos.armySide!=ARMY_SIDE.AS_Neutral)
                                Sc.m_BattleShotArray[i].m_Infos.fResistance = 0;
                                
                                Sc.m_BattleShotArray[i].m_bIsEnded =true;
                                bIsOk = false;
                                
                                if(bFlagFarest)
                                {
                                    Debug.Log("#### Shoot on decor "+ m_PropsArray[j].m_Ps.textureAnimations.Length);
                                    // A neutral hit switches the prop to animation 1, but only
                                    // when the prop has a second animation and is not already
                                    // playing it.
                                    if(m_PropsArray[j].m_Ps.textureAnimations.Length > 1 && m_PropsArray[j].m_Ps.CurAnimIndex!=1)
                                    {
                                        m_PropsArray[j].m_Ps.PlayAnim(1);    
                                    }
                                }
                            }
                        }
                    }
                }

                // The shot centre is used both for the bridge test and as the impact position.
                Vector2 vpos = new Vector2(Sc.m_BattleShotArray[i].m_Rect.x + Sc.m_BattleShotArray[i].m_Rect.width / 2,
                                Sc.m_BattleShotArray[i].m_Rect.y + Sc.m_BattleShotArray[i].m_Rect.height / 2);
                //if bridge is a breakable member
                for(int j=0;j<nBridgeLen;j++)
                {
                   // Only a neutral shot whose centre lies on a safe part of a breakable bridge
                   // damages it.
                   if( m_BridgeArray[j] !=null && m_BridgeArray[j].m_bIsBreakable ==true &&
                       Sc.m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral && 
                       m_BridgeArray[j].IsOnBridge(vpos) == OnBridgeState.Bri_OnSafe )
                    {
                        m_BridgeArray[j].Hit();
                        bWasBridge = true;
                        bIsOk = false;
                    }
                }

                // Impact effects are made only for neutral shots that hit neither a prop nor a
                // bridge.
                if (Sc.m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral && bIsOk == true)
                {
                    //Create shoot effect
                    BattleAssetHolder    bat = BattleSingleton.Instance.AssetHolder;
                    
                    Vector3 vlocPos = vpos;
                    vlocPos.z       = CRATER_Z; //First el of the battlefield away to the camera (effects levels)
                    int nAnimStart  = 1;

                    // Safety is off, so vpos is not moved. A normal result means ground: a crater,
                    // explosion animation 0 and the hit sound.
                    if(ResolveTheRiver(ref vpos, false) == MapReactor.MapR_Normal)
                    {
                        if(bat.BattleCrater!=null)
                        {
                            PackedSprite Ps = GameObject.Instantiate(bat.BattleCrater) as PackedSprite;

                            Vector3 vscale   = Ps.transform.localScale;
                            
                            Tools.SetParentCamera(Ps.gameObject,m_ParentTransform.gameObject);
                            Ps.transform.localPosition = vlocPos;
                            Ps.transform.localScale    = vscale;
                            // Range(0,3) on ints picks crater animation 0, 1 or 2.
                            Ps.PlayAnim(UnityEngine.Random.Range(0,3));
                            m_CraterList.Add(Ps);
                         }
                         
                         // Animation 0 marks a ground impact; it stays 1 for water or bridge
                         // points.
                         nAnimStart     = 0; 
                         if(bat.BattleSfxArray[(int)BattleSound.BSnd_ArtHit]!=null)
                            PlaySfx(bat.BattleSfxArray[(int)BattleSound.BSnd_ArtHit]);
                    }
                    else if(bWasBridge == true)
                    {
                        // This shot's own bridge hit would have cleared bIsOk, so bWasBridge here
                        // reflects a bridge hit by an earlier shot in the same container.
                        if(bat.BattleSfxArray[(int)BattleSound.BSnd_ArtHit]!=null)
                          PlaySfx(bat.BattleSfxArray[(int)BattleSound.BSnd_ArtHit]);
                    }
                    
                    if(bat.BattleExplosion!=null)
                    {
                        // Special river effects
                        if(nAnimStart == 0 || m_BFInfo.nRiverId == 1)
                        {
                            // From the crater depth of 1400 this gives 700 for the explosion
                            // effect.
                            vlocPos.z -= 700;
                            PackedSprite Ps = GameObject.Instantiate(bat.BattleExplosion) as PackedSprite;
                           
                            Vector3 vscale   = Ps.transform.localScale;
                            Tools.SetParentCamera(Ps.gameObject,m_ParentTransform.gameObject);
                            Ps.transform.localScale    = vscale;
                            Ps.transform.localPosition = vlocPos;
                            Ps.PlayAnim(nAnimStart);
                            // The effect removes itself through OnAnimEvent when its animation
                            // completes.
                            Ps.SetAnimCompleteDelegate(OnAnimEvent);
                        }
                        
                    }
                }
            }
        }
        return bWasBridge;
    }

    /// <summary>
    /// Returns slide options when rPos touches prop nPropId while moving along vDir. Bits 8 and 4
    /// come from touching a left or right edge, bits 1 and 2 from touching a top or bottom edge,
    /// and 0 means no way around.
    /// </summary>
    public int ComputeBlockMask(Rect rPos,Vector2 vDir,int nPropId)
    {
        // nPropId must be a valid index into m_PropsArray, such as the one RectMoveTo reports.
        Rect vOpPos        = m_PropsArray[nPropId].m_RectInfos;
        int nMask          = 0;
        float fEdgeHorDist = -1;
        float fEdgeVertDist= -1;

        // Contact means the edges are equal after truncating to int. For example, moving left with
        // the prop's right edge at 120.7 and rPos.x at 120.2 counts, since both give 120.
        bool bEdgeVert     = vDir.y < 0f && (int)(vOpPos.y + vOpPos.height) == (int)rPos.y;
        bool bEdgeVert1    = vDir.y > 0f && (int)(vOpPos.y) == (int)(rPos.y + rPos.height);
        bool bEdge2        = vDir.x > 0f && (int)(vOpPos.x) == (int)(rPos.x + rPos.width);
        bool bEdge1        = vDir.x < 0f && (int)(vOpPos.x + vOpPos.width) == (int)rPos.x;

        if(bEdge2 || bEdge1)
        {
            // These are the vertical distances rPos would need to slide to clear the prop on each
            // side; they set the 8 and 4 choices below.
            float fDistLeft  = Mathf.Abs(vOpPos.y - (rPos.y + rPos.height));
            float fDistRight = Mathf.Abs(vOpPos.y + vOpPos.height - (rPos.y));

            // Moving right hits the prop's left edge, so EDGE_LEFT is tested. fPos is rPos's
            // vertical centre, which IsAvailableWay uses to settle a neighbour fully inside the
            // span.
            int nRet               = IsAvailableWay(nPropId,10f,bEdge2?EDGE_LEFT:EDGE_RIGHT,rPos.y + rPos.height/2f);
            
            switch (nRet)
            {
                case 12:
                    fEdgeHorDist    = Mathf.Min(fDistLeft,fDistRight);
                    // With both ways open and no vertical motion, the shorter slide wins;
                    // otherwise the sign of vDir.y decides.
                    if(vDir.y == 0f)
                        nMask |= fDistLeft < fDistRight ? 8:4;
                    else
                        nMask |= vDir.y >0?4:8;
                    break;
                
                case 8:
                    fEdgeHorDist      = fDistLeft;
                    nMask            |= 8;
                    break;

                case 4:
                    fEdgeHorDist      = fDistRight;
                    nMask            |= 4;
                    break;

            }
        }

        if(bEdgeVert || bEdgeVert1)
        {
            // The same idea across a top or bottom edge, using horizontal distances and bits 1 and
            // 2.
            float fDistLeft      = Mathf.Abs(vOpPos.x - (rPos.x + rPos.width));
            float fDistRight     = Mathf.Abs(vOpPos.x + vOpPos.width - (rPos.x));

            int nRet = IsAvailableWay(nPropId, 10f, bEdgeVert ? EDGE_UP : EDGE_DOWN, rPos.x + rPos.width / 2f);
            switch (nRet)
            {
                case 3:
                    fEdgeVertDist = Mathf.Min(fDistLeft, fDistRight);
                    if (vDir.x == 0f)
                        nMask |= fDistLeft < fDistRight ? 1 : 2;
                    else
                        nMask |= vDir.x > 0 ? 2 : 1;
                    break;

                case 1:
                    fEdgeVertDist = fDistLeft;
                    nMask |= 1;
                    break;

                case 2:
                    fEdgeVertDist = fDistRight;
                    nMask |= 2;
                    break;
            }
        }

        // When both edge tests gave an option, only the shorter slide is kept: 12 keeps the
        // horizontal-edge bits, 3 keeps the vertical ones. The distances are absolute values, so
        // -1 only means unset.
        if(fEdgeHorDist!=-1 && fEdgeVertDist!=-1)
        {
            if(fEdgeHorDist < fEdgeVertDist)
                nMask &=12;
            else
                nMask &=3;
        }

        return nMask;
    }
    
    /// <summary>
    /// Compare appropriate rect sides from a tested prop with other prop rect
    /// Perpendiculary 1st flag is 0: 2 rect sides have to be parallel 
    /// 2nd flag is 1: test is limited with the equal pos coord between the rects.
    /// </summary>
    /// <returns>The is available way.</returns>
    /// <param name="nPropId">Tested prop id. </param>
    /// <param name="fOffset">Test border securit offset.</param>
    /// <param name="nEdge">Which side will be tested.</param>
    /// <param name="fPos">Collision point coord reference</param>
    public int IsAvailableWay(int nPropId, float fOffset, int nEdge,float fPos)
    {
        // Starts with both ways open, then clears the bit for each way that another prop obstructs
        // near the tested edge. Because bits are only removed with AND, the result can fall to 0.
        int nRet = 0;

        Rect vOpPos       = m_PropsArray[nPropId].m_RectInfos;
        float fLeft       = vOpPos.x;
        float fRight      = vOpPos.x + vOpPos.width;
        float fBottom     = vOpPos.y;
        float fUp         = vOpPos.y + vOpPos.height;

        switch(nEdge)
        {
            case EDGE_LEFT:
            case EDGE_RIGHT:
            nRet = 12;
            // The span along the tested edge is widened by fOffset on both ends; ComputeBlockMask
            // passes 10.
            fBottom  -=fOffset;
            fUp      +=fOffset;
            break;

            case EDGE_DOWN:
            case EDGE_UP:
            nRet = 3;
            fLeft   -=fOffset;
            fRight  +=fOffset;
            break;
        }
        
        for (int i = 0; i < m_PropsArray.Length; i++)
        {
            if(i!=nPropId)
            {
                Rect vNg = m_PropsArray[i].m_RectInfos;

                int flag = 0;
                switch(nEdge)
                {
                    case EDGE_LEFT:
                    // A neighbour counts only when it straddles the tested edge line; its ends are
                    // then checked against the widened span.
                    if(vNg.x<fLeft && vNg.x + vNg.width >fLeft)
                        goto case EDGE_VERT;
                    break;
                    
                    case EDGE_RIGHT:
                    if(vNg.x<fRight && vNg.x + vNg.width > fRight)
                        goto case EDGE_VERT;
                    break;

                    case EDGE_UP:
                     if(vNg.y < fUp && vNg.y + vNg.height > fUp)
                        goto case EDGE_HOR;
                    break;

                    case EDGE_DOWN:
                    if(vNg.y < fBottom && vNg.y + vNg.height > fBottom)
                        goto case EDGE_HOR;
                     break;

                    case EDGE_VERT:
                    // Bit 1 means the neighbour's lower end lies inside the span, bit 2 its upper
                    // end. For a prop spanning y 0 to 100, widened to -10 to 110, a neighbour at
                    // 90 to 200 gets flag 1 and keeps only way 8. A neighbour covering the whole
                    // span gets flag 0 and clears nothing.
                    flag |= (vNg.y < fUp && vNg.y > fBottom)?1:0;
                    flag |= (vNg.y + vNg.height < fUp && vNg.y + vNg.height > fBottom)?2:0;
                    switch(flag)
                    {
                        case 1:
                          nRet &= 8;
                        break;

                        case 2:
                          nRet &= 4;
                        break;
                            
                        case 3:
                          // When the neighbour lies fully inside the span, the side of fPos
                          // relative to the neighbour's y picks the surviving way.
                          if(fPos > vNg.y)
                            nRet &= 8;
                          else
                            nRet &= 4;
                          break;
                    }
                    break;

                    case EDGE_HOR:
                    // The same test along x, keeping 1 or 2.
                    flag |= (vNg.x < fRight && vNg.x > fLeft)?1:0;
                    flag |= (vNg.x + vNg.width < fRight && vNg.x + vNg.width > fLeft)?2:0;
                    
                    switch(flag)
                    {
                        case 1:
                          nRet &= 1;
                        break;

                        case 2:
                          nRet &= 2;
                        break;

                        case 3:
                          if(fPos > vNg.x)
                            nRet &= 2;
                          else
                            nRet &= 1;
                        break;
                    }
                    break;
                }
            }
        }
        return nRet;
    }
   #endregion
    //End Interactions
#region River
    public bool IsaRiver()
    {
        // True once SetRiverInfo has found a River component.
        return m_River!= null;
    }

    /// <summary>
    /// The first bridge whose gate holds the point sets the side through ref, and its index is
    /// recorded. Otherwise nBridgeId is -1 and the side depends only on the sign of x, with x = 0
    /// counting as right.
    /// </summary>
    public SideInfo GetRiverSide(Vector2 vPos)
    {
        int i;
        SideInfo SI; SI = new SideInfo();
        
        for(i=0;m_BridgeArray!=null && i<m_BridgeArray.Length;i++)
        {
            if(m_BridgeArray[i]!=null && m_BridgeArray[i].IsInBridgeGate(vPos,ref SI.RSide))
            {
                SI.nBridgeId = i;
                return SI;
            }
        }
        SI.nBridgeId = -1;
        SI.RSide     = vPos.x<0?RiverSide.RS_Left:RiverSide.RS_Right;
        return SI;
    }

    /// <summary>
    /// Picks where unit "me" should head to reach unit "other" across the river. vTgt is left
    /// unchanged when both sides already match or the units share a bridge. The left-side cases
    /// compare RiverSide values with "&gt;" against RS_GateLeft, so the enum's declared order
    /// matters.
    /// </summary>
    public void ComputeBridgeTarget(ref SideInfo Rs_me,SideInfo Rs_other,Vector2 vPos,ref Vector2 vTgt)
    {
        switch(Rs_me.RSide)
        {
            case RiverSide.RS_Left:
              if(Rs_other.RSide>RiverSide.RS_GateLeft)
              {
                 if(Rs_other.RSide == RiverSide.RS_OnBridge)
                 {                  
                     // The other unit is on a bridge, so the target is that bridge's left gate.
                     vTgt         = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
                 }
                 else //Right Gate & Right Unit
                 {
                     // Heads for the left gate of the nearest unbroken bridge and stores its index
                     // in Rs_me; the target is Vector2.zero if none is found.
                     vTgt = GetNearestBridge(vPos,RiverSide.RS_Left,ref Rs_me.nBridgeId);
                 }
              }
              else
              { //Same Side: do nothing 
              }
            break;
            
            case RiverSide.RS_GateLeft:
              if(Rs_other.RSide>RiverSide.RS_GateLeft)
              {
                 if(Rs_other.RSide == RiverSide.RS_OnBridge)
                 {
                    if(Rs_me.nBridgeId == Rs_other.nBridgeId)
                    {
                        //Do nothing
                    }
                    else
                    {
                        vTgt = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
                    }
                 }
                 else //Right Gate & Right Unit
                 {
                    // At a left gate with the other unit across, the target becomes the far gate
                    // of the same bridge.
                    vTgt         = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
                 }
              }
              else
              {
              }
            break;
            
            case RiverSide.RS_OnBridge:
              
              if(Rs_other.RSide>RiverSide.RS_GateLeft)
              {
                 if(Rs_other.RSide == RiverSide.RS_OnBridge)
                 {
                    if(Rs_me.nBridgeId == Rs_other.nBridgeId)
                    {
                        //Do nothing
                    }
                    else
                    {// Go to the nearest gate
                        // Both units are on different bridges, so the target is whichever gate of
                        // this unit's bridge is closer.
                        vTgt = GetNearestGate(vPos,Rs_me.nBridgeId); 
                    }
                 }
                 else
                 {//Right of the bridge
                    vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
                 }
              }
              else
              {//Le of the bridge
                    vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
              }
            break;

            case RiverSide.RS_GateRight:
              // The right-side cases use explicit inequalities rather than the enum ordering.
              if(Rs_other.RSide != RiverSide.RS_Right && Rs_other.RSide != RiverSide.RS_GateRight)
              {
                if(Rs_other.RSide == RiverSide.RS_OnBridge)
                 {
                    if(Rs_me.nBridgeId == Rs_other.nBridgeId)
                    {
                        //Do nothing
                    }
                    else
                    {
                        vTgt = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
                    }
                 }
                 else
                 {
                     vTgt         = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
                 }
              }
              else
              {

              }
            break;
            
            case RiverSide.RS_Right:
              if(Rs_other.RSide != RiverSide.RS_Right && Rs_other.RSide != RiverSide.RS_GateRight)
              {
                if(Rs_other.RSide == RiverSide.RS_OnBridge)
                 {
                     vTgt         = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
                 }
                 else
                 {//Right side and Left Unit : Go to the nearest bridge
                     // The right-side counterpart of the nearest-bridge search, using right gates.
                     vTgt = GetNearestBridge(vPos,RiverSide.RS_Right,ref Rs_me.nBridgeId);
                 }
              }
              else
              {

              }
            break;
        }
    }

    /// <summary>
    /// Compares only the vertical gap between vPos and each bridge's gate on side Rs, skipping null
    /// and broken bridges. For y 50 with gates at 10 and 80, the gaps are 40 and 30, so the second
    /// bridge wins. Ties keep the first bridge.
    /// </summary>
    public Vector2 GetNearestBridge(Vector2 vPos,RiverSide Rs,ref int nId)
    {
        float fDist = -1; float ftDist = 0;
        nId         = -1; 

        for(int i=0;m_BridgeArray!=null && i<m_BridgeArray.Length;i++)
        {
            if( m_BridgeArray[i]!=null && m_BridgeArray[i].GetState() != BRIDGE_State.BRI_BROKEN)
            {
                if(Rs==RiverSide.RS_Left)
                    ftDist = System.Math.Abs(m_BridgeArray[i].GetGatePos(GATE_TYPE.GateLeft).y - vPos.y);
                else
                    ftDist = System.Math.Abs(m_BridgeArray[i].GetGatePos(GATE_TYPE.GateRight).y - vPos.y);
            
                if(ftDist<fDist || fDist == -1)
                {
                    fDist = ftDist;
                    nId   = i;
                }   
            }
        }

        if(nId!=-1)
        {
            if(Rs == RiverSide.RS_Left)
                return m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateLeft);
            else
                return m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateRight);
        }
        // No usable bridge: nId stays -1 and the zero vector is returned.
        return Vector2.zero;
    }

    public Vector2 GetNearestGate(Vector2 vPos,int nId)
    {
      Vector2 LeftGate  = m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateLeft);
      Vector2 RightGate = m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateRight);
      
      float fLeftMagnitude  = (LeftGate - vPos).magnitude;
      float fRightMagnitude = (RightGate - vPos).magnitude;

      // Uses straight-line distance; on a tie the right gate is returned.
      if(fLeftMagnitude<fRightMagnitude)
      {
          return LeftGate;
      }

      return RightGate;
    }

    public float GetBridgeDelta(int nId)
    {
        // Out-of-range ids return -1. m_BridgeArray must be non-null and the slot filled.
        if(nId>=0 && nId<m_BridgeArray.Length)
        {
            return m_BridgeArray[nId].GetGateDistance();
        }
        return -1.0f;
    }
#endregion

#region forDelegates

    /// <summary>
    /// Completion callback for one-shot effects; it destroys the sprite's game object.
    /// </summary>
    public void OnAnimEvent(SpriteBase sprt)
    {
        GameObject.Destroy(sprt.gameObject);
    }

#endregion

    public bool SetFall(PackedSprite Ps)
    {
        // Adds the parent's local position to the sprite's own, giving its position one level up
        // the hierarchy.
        Vector3 vPos = Ps.transform.localPosition + Ps.transform.parent.localPosition;
        SideInfo Si = GetRiverSide(vPos);

        Vector2 vMid = Vector2.zero;
        // vMid shifts the effect half a sprite width toward the river from either bank. Gate sides
        // fall through to the bridge case, which also shifts y by half the height, up or down
        // depending on IsUp.
        switch(Si.RSide)
        {
            case RiverSide.RS_Left:
                vMid.x   +=Ps.width/2f;
            break;
            case RiverSide.RS_Right:
                vMid.x   -=Ps.width/2f;
            break;
            
            case RiverSide.RS_GateLeft:
                vMid.x   +=Ps.width/2f;
            goto case RiverSide.RS_OnBridge;
            case RiverSide.RS_GateRight:
                vMid.x   -=Ps.width/2f;
            goto case RiverSide.RS_OnBridge;

            case RiverSide.RS_OnBridge:
                // Gate and bridge sides only come from GetRiverSide's bridge branch, which also
                // sets a valid nBridgeId.
                vMid.y   +=m_BridgeArray[Si.nBridgeId].IsUp(vPos)?Ps.height/2f:-Ps.height/2f;
            break;
        }
        
        // On maps with river id 1, no fall animation runs: a splash effect plays, the sprite is
        // detached from its parent and true is returned. True is returned even when there is no
        // explosion prefab.
        if(m_BFInfo.nRiverId == 1) // Is this a specific map?
        {
            BattleAssetHolder Bat = BattleSingleton.Instance.AssetHolder;

            if(Bat.BattleExplosion!=null)
            {
                PackedSprite Pf = GameObject.Instantiate(Bat.BattleExplosion) as PackedSprite;
                               
                Vector3 vscale   = Pf.transform.localScale;
                Tools.SetParentCamera(Pf.gameObject,m_ParentTransform.gameObject);
                Pf.transform.localScale    = vscale;

                //Send him on the watter
                vPos.y += Ps.BottomRight.y + Pf.height/2;
                // The y offset is applied before the vMid delta, matching the inline note about
                // staying on top in draw order.
                vPos.x +=vMid.x;vPos.y+=vMid.y;//y before delta to be always in top of the z order
                
                Pf.transform.localPosition = vPos;
                Pf.PlayAnim(1);
                                
                Pf.SetAnimCompleteDelegate(OnAnimEvent);

                Ps.transform.parent = null;
            }

            return true;
        }

        // On other maps the sprite is reparented to the battlefield, and a one-second key slides
        // it to the offset point and shrinks it from scale 1 to 0.2.
        AnimatedSprite tmp = new AnimatedSprite();

        tmp.m_Ps           = Ps;

        Ps.transform.parent= m_ParentTransform;

        vPos.z             = 1000f;
        
        AnimKey FallAnim; 
        FallAnim             = new AnimKey();
        FallAnim.SetDefaultValues();
        
        FallAnim.vStart      = vPos;
        vPos.x +=vMid.x;
        // The end point is also lowered by half the sprite's width.
        vPos.y +=vMid.y-Ps.width/2f;
        // A negative x scale carries the sprite's horizontal flip into the animation.
        FallAnim.bIsFlipped  = Ps.gameObject.transform.localScale.x < 0;
        FallAnim.vEnd        =vPos;
        FallAnim.fStartScale = 1.0f;
        FallAnim.fEndScale   =0.2f;
        FallAnim.fDuration   =1f;

        tmp.AddKeyFrame(FallAnim);
        
        tmp.PlayAnim(false);
        
        // The animation is appended for Update to advance and remove; false tells the caller no
        // splash was used.
        System.Array.Resize(ref m_ASpriteArray,m_ASpriteArray.Length+1);
        m_ASpriteArray[m_ASpriteArray.Length-1] = tmp;

        return false;
    }
}

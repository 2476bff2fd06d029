/*
 * Plain class, not a MonoBehaviour, that carries state between scenes: the scene the player came
 * from, battle, fort and train info, the battle mode and the map id. Its ambience helpers forward
 * to GameSingleton. PlayRandomAmbiance picks a random clip from the asset holder's game ambience
 * list and passes it to PlayAmbiance, which ignores null clips.
 */
using System;
using UnityEngine;

public class GameContext
{
    public SceneFrom m_FromScene = SceneFrom.From_Menu;
    public bool m_bIsBattleReload;
	
	public BattleInfo m_BattleInfo ;
    public FortInfo m_FortInfo;
    public TrainInfo m_TrainInfo;
    public int m_nStartDate;
	
	public EndInfo m_EndInfo;
	
	// Load and Save system
	public BattleMode m_BattleMode = BattleMode.BM_PLvsPL;
	public int BattleMapId = 2;
	
	public bool m_bIsDebugLaunch = true;
	
	private AudioListener m_audioListener;
	private AudioSource m_musicAudioSrc; // Music audio source
	
	public GameContext()
	{
 		InitializeAudioListener();
	}
	
	private void OnLevelWasLoaded(int level)
	{
		InitializeAudioListener();
	}
	
	private void InitializeAudioListener()
	{
	}
	
	public void PlayAmbiance(AudioClip clip)
	{
		if(clip == null )
			return;
		
		GameSingleton.Instance.PlayAmbiance(clip);
	}
	
	// Play a random playlist
	public void PlayRandomAmbiance()
	{
		AssetHolder assetHolder = GameSingleton.Instance.AssetHolder;
		
		if (assetHolder.GameAmbArray.Length == 0)
			return;
		
		// The integer Random.Range excludes its upper bound, so a list of 3 clips gives an index
		// of 0, 1 or 2.
		int indexMap = UnityEngine.Random.Range(0, assetHolder.GameAmbArray.Length);
        // A slot can still be null, for example before AssetHolder.LoadMusic has filled it; in
        // that case nothing plays.
        if( assetHolder.GameAmbArray[indexMap] == null)
        {
            return;
        }
		
		PlayAmbiance(assetHolder.GameAmbArray[indexMap]);
 	}
	
	
}

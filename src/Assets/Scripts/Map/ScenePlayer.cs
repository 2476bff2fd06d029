/*
 * Plays short scenes built from PackedSprite prefabs parented to the main camera, with timed
 * sounds drawn from a pool of four AudioSources. PlayScene builds the scene's sprites into
 * m_PsList and its sound schedule into m_SceneSoundArray, then stamps the start time. The caller
 * then polls IsPlaying every frame; each poll fires due sounds, advances any step-based motion and
 * returns false once the scene has ended. Several scenes read m_PsList by position, so the order
 * in which each Init method adds sprites is part of the contract. The bank-open scene keeps its
 * sprites so that the bank-close scene can play the same bank animation backwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenePlayer : MonoBehaviour
{
	public const int SOUND_SOURCES = 4;
	public const float FORT_ANIM_TIME = 3.0f;
	public const float BANK_ANIM_TIME = 2.0f;
	public const float SOLDIER_SPEED = 600.0f;
	public const float FORT_FLAG_MOVE = 60.0f;
	public const float GOLD_Z = 87;
	public const float GOLD_OFFSETX = 5;
	public const float GOLD_OFFSETY = 1;
	/// <summary>
	/// Step durations of the second bank-open variant; they sum to 2.0, which equals
	/// BANK_ANIM_TIME.
	/// </summary>
	public readonly float[] SOLDIER_ANIM_TIME = {0.6f, 0.13f, 1.27f};//Andar, Ataque, vuelve a andar
	/// <summary>
	/// Step durations of the fort-complete scene; they sum to 3.0, which equals FORT_ANIM_TIME, so
	/// the last step ends just as the scene does.
	/// </summary>
	public readonly float[] FORT_ANIM_TIMEARRAY = {0.7f, 0.8f, 0.8f, 0.7f};//Sube, Sube soldado, Baja soldado, Baja
	/// <summary>
	/// Five slots per layer of gold bags, chosen by bag number modulo 5 in GetMoneyPosition.
	/// </summary>
	public Vector2[] m_GoldBagOffset = new Vector2[] 
	{	new Vector2(-19, 37), 
		new Vector2(17, 37),
		new Vector2(52, 37),
		new Vector2(-11, -18),
		new Vector2(34, -18)
	};
	public Camera m_MainCamera;
	/// <summary>
	/// Indexed by the integer value of Sce_Ps; an index past the end or an empty slot makes
	/// InstantiatePs return null.
	/// </summary>
	public PackedSprite[] m_SceArray = new PackedSprite[0];
	public AudioClip[] m_SoundArray = new AudioClip[0];
	
	/// <summary>
	/// Either 0 or 1. In the bank-open scene, 0 waits for the bank animation to finish, while 1
	/// runs the timed soldier sequence and adds an extra sound.
	/// </summary>
	private int m_AnimVariante;
	private Sce_Type m_ActualScene = Sce_Type.Sce_Count;
	private float m_fAnimTimer;
	/// <summary>
	/// Last step whose one-time action has run; IsPlaying compares the current step against it so
	/// that PlayAnim is called once per step rather than every frame.
	/// </summary>
	private int m_AnimStep;
	/// <summary>
	/// Reference y for the sprite IsPlaying moves: the bank background's y in the bank-open scene
	/// and the flag's y in the fort scenes.
	/// </summary>
	private float m_fStartY;
	
	protected AudioSource[] m_AudioSource;
	private SceneSound[] m_SceneSoundArray;
	private List<PackedSprite> m_PsList = new List<PackedSprite>();
		
	private void Start()
	{
		InitializeSoundSource();
	}
	
	private void Update()
	{
	}
	
	public void InitializeSoundSource()
	{
		m_AudioSource = new AudioSource[SOUND_SOURCES];
		for (int i = 0; i < SOUND_SOURCES; i++)
		{
			m_AudioSource[i] = this.gameObject.AddComponent<AudioSource>();
		}
	}
	
	
	/// <summary>
	/// Returns the index of the AudioSource now playing the clip. Returns -1 when the id is out of
	/// range, the clip slot is empty, or every source is busy.
	/// </summary>
	public int PlaySound(int nSndId, bool bLoop)
	{
		if (nSndId >= 0 && nSndId < m_SoundArray.Length && m_SoundArray[nSndId] != null)
		{
			for (int i = 0; i < SOUND_SOURCES; i++)
			{
				if (m_AudioSource[i] != null && !m_AudioSource[i].isPlaying)
				{
					m_AudioSource[i].clip = m_SoundArray[nSndId];
					m_AudioSource[i].loop = bLoop;
					m_AudioSource[i].Play();
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Passing -1 stops every playing source. Any other value is used as a source index of the kind
	/// PlaySound returns, so it must lie between 0 and SOUND_SOURCES - 1.
	/// </summary>
	public void StopSound(int nSndId)
	{
		if (nSndId == -1)
		{
			for (int i = 0; i < SOUND_SOURCES; i++)
			{
				if (m_AudioSource[i] != null && m_AudioSource[i].isPlaying)
				{
					m_AudioSource[i].Stop();
				}
			}
		}
		else if (m_AudioSource[nSndId] != null && m_AudioSource[nSndId].isPlaying)
		{
			m_AudioSource[nSndId].Stop();
		}
	}
	
	void DestroyPs()
	{
		// The loop runs over a copy and the list is cleared afterwards, so each tracked sprite's
		// GameObject is destroyed once and the list ends up empty.
		PackedSprite[] aPsArray = m_PsList.ToArray();
		foreach (PackedSprite Ps in aPsArray)
		{
			Destroy(Ps.gameObject);
		}
		m_PsList.Clear();
	}
	
	public void PlayScene(Sce_Type sType, ARMY_SIDE As)
	{
		// Only InitOpenBankScene picks a new variant, so every other scene runs with variant 0.
		m_AnimVariante = 0;
		switch(sType)
		{
		case Sce_Type.Sce_BankOpen:		InitOpenBankScene(As);	break;
		case Sce_Type.Sce_BankClose:	InitCloseBankScene();	break;
		case Sce_Type.Sce_TrainMove:	InitTrainScene();		break;
		case Sce_Type.Sce_TrainAttack:	InitTrainAttack(As);	break;
		case Sce_Type.Sce_Battle:		InitBattle(As);			break;
		case Sce_Type.Sce_FortAttack:	InitFortAttack(As);		break;
		case Sce_Type.Sce_FortComplete:	InitFortComplete(As);	break;
		}
		// The timer and step are set after the Init call, so IsPlaying and UpdateSound measure
		// every step time and sound time from this call.
		m_fAnimTimer = Time.time;
		m_AnimStep = 0;
		m_ActualScene = sType;
	}
	
	public void StopScene()
	{
		// Only the train-move scene is torn down here; the other scenes destroy their sprites, or
		// keep them, from IsPlaying. Setting Sce_Count makes the next IsPlaying poll return false.
		switch (m_ActualScene)
		{
		case Sce_Type.Sce_TrainMove:
			StopSound(-1);
			DestroyPs();
			break;
		}
		m_ActualScene = Sce_Type.Sce_Count;
	}
	
	public void AddBorder()
	{
		// The list is copied before the border is added, so the border takes the position of the
		// scene's first sprite. With an empty list it keeps the prefab's position.
		PackedSprite[] aArray = m_PsList.ToArray();
		PackedSprite Ps = InstantiatePs(Sce_Ps.Sce_Border);
		m_PsList.Add(Ps);
		if (aArray.Length > 0)
		{
			Ps.gameObject.transform.position = aArray[0].gameObject.transform.position;
		}
	}
	
	/////////////////////////////////////////////////////////////////
	/// INITSCENES
	/////////////////////////////////////////////////////////////////
	public void InitOpenBankScene(ARMY_SIDE As)
	{
		// The list is cleared without destroying anything. The resulting order is bank [0],
		// soldier [1], background [2] and border [3], followed by one gold bag per unit that
		// GetArmyMoney returns.
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs(Sce_Ps.Sce_PsBank);
		Ps.PlayAnim(0);
		m_PsList.Add(Ps);
		Ps = InstantiatePs(As == ARMY_SIDE.AS_North ? Sce_Ps.Sce_PsSoldierN : Sce_Ps.Sce_PsSoldierS);
		m_PsList.Add(Ps);
		Ps = InstantiatePs(Sce_Ps.Sce_PsBankBkg);
		m_PsList.Add(Ps);
		
		AddBorder();
		
		// Ps still refers to the background at this point, so the soldier's later descent is
		// measured from the background's y.
		m_fStartY = Ps.transform.position.y;
		
		// Random.Range with integer bounds excludes the upper bound, so the variant is 0 or 1.
		m_AnimVariante = Random.Range(0, 2);
		
		int nMoney = GameSingleton.Instance.GetArmyMoney(As);
		for(int i = 0; i < nMoney; i++)
		{
			AddMoney(i);
		}
		
		// Variant 1 gets a fourth entry for the extra sound. Start times are given in seconds
		// after PlayScene.
		m_SceneSoundArray = new SceneSound[3 + m_AnimVariante];
		m_SceneSoundArray[0].nSndId = (int)Sce_Sound.Sce_BankHandle;
		m_SceneSoundArray[0].bPlayed = false;
		m_SceneSoundArray[0].bLoop = false;
		m_SceneSoundArray[0].fStartTime = 0.0f;
		
		m_SceneSoundArray[1].nSndId = (int)Sce_Sound.Sce_BankLock;
		m_SceneSoundArray[1].bPlayed = false;
		m_SceneSoundArray[1].bLoop = false;
		m_SceneSoundArray[1].fStartTime = 0.26f;
		
		m_SceneSoundArray[2].nSndId = (int)Sce_Sound.Sce_BankDoor;
		m_SceneSoundArray[2].bPlayed = false;
		m_SceneSoundArray[2].bLoop = false;
		m_SceneSoundArray[2].fStartTime = 0.46f;
		if (m_AnimVariante == 1)
		{
			m_SceneSoundArray[3].nSndId = (int)Sce_Sound.Sce_BankJoke;
			m_SceneSoundArray[3].bPlayed = false;
			m_SceneSoundArray[3].bLoop = false;
			m_SceneSoundArray[3].fStartTime = 0.65f;
		}
	}
	
	public void InitCloseBankScene()
	{
		// Uses the sprites the bank-open scene left in the list and plays the bank animation
		// backwards. The door, lock and handle sounds are scheduled in the reverse order of the
		// opening.
		PackedSprite[] aPsArray = m_PsList.ToArray();
		if (aPsArray.Length > 0)
		{
			aPsArray[0].PlayAnimInReverse(0);
		}
		
		m_SceneSoundArray = new SceneSound[3];
		m_SceneSoundArray[0].nSndId = (int)Sce_Sound.Sce_BankHandle;
		m_SceneSoundArray[0].bPlayed = false;
		m_SceneSoundArray[0].bLoop = false;
		m_SceneSoundArray[0].fStartTime = 0.74f;
		
		m_SceneSoundArray[1].nSndId = (int)Sce_Sound.Sce_BankLock;
		m_SceneSoundArray[1].bPlayed = false;
		m_SceneSoundArray[1].bLoop = false;
		m_SceneSoundArray[1].fStartTime = 0.55f;
		
		m_SceneSoundArray[2].nSndId = (int)Sce_Sound.Sce_BankDoor;
		m_SceneSoundArray[2].bPlayed = false;
		m_SceneSoundArray[2].bLoop = false;
		m_SceneSoundArray[2].fStartTime = 0.0f;
	}
	
	public void InitTrainScene()
	{
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs(Sce_Ps.Sce_PsTrain);
		Ps.PlayAnim(0);
		m_PsList.Add(Ps);
		
		AddBorder();
	}
	
	public void InitTrainAttack(ARMY_SIDE As)
	{
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs(As == ARMY_SIDE.AS_North ? Sce_Ps.Sce_PsTrainAttackSVsN : Sce_Ps.Sce_PsTrainAttackNVsS);
		Ps.PlayAnim(0);
		m_PsList.Add(Ps);
		
		AddBorder();
		
		// The train and horse sounds loop until IsPlaying stops every source when the animation
		// ends. The last sound is a single play at 3.1 seconds.
		m_SceneSoundArray = new SceneSound[3];
		m_SceneSoundArray[0].nSndId = (int)Sce_Sound.Sce_SndTAttTrain;
		m_SceneSoundArray[0].bPlayed = false;
		m_SceneSoundArray[0].bLoop = true;
		m_SceneSoundArray[0].fStartTime = 0.1f;
	
		m_SceneSoundArray[1].nSndId = (int)Sce_Sound.Sce_SndTAttHorse;
		m_SceneSoundArray[1].bPlayed = false;
		m_SceneSoundArray[1].bLoop = true;
		m_SceneSoundArray[1].fStartTime = 0.1f;
		
		m_SceneSoundArray[2].nSndId = (int)Sce_Sound.Sce_SndTAttHorse2;
		m_SceneSoundArray[2].bPlayed = false;
		m_SceneSoundArray[2].bLoop = false;
		m_SceneSoundArray[2].fStartTime = 3.1f;
	}
	
	public void InitBattle(ARMY_SIDE As)
	{
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs(As == ARMY_SIDE.AS_North ? Sce_Ps.Sce_PsBattleNVsS : Sce_Ps.Sce_PsBattleSVsN);
		Ps.PlayAnim(0);
		m_PsList.Add(Ps);
		
		AddBorder();	
		
		m_SceneSoundArray = new SceneSound[2];
		m_SceneSoundArray[0].nSndId = (int)Sce_Sound.Sce_SndBattleCanon;
		m_SceneSoundArray[0].bPlayed = false;
		m_SceneSoundArray[0].bLoop = false;
		m_SceneSoundArray[0].fStartTime = 0.1f;
	
		m_SceneSoundArray[1].nSndId = (int)Sce_Sound.Sce_SndBattleCrow;
		m_SceneSoundArray[1].bPlayed = false;
		m_SceneSoundArray[1].bLoop = false;
		m_SceneSoundArray[1].fStartTime = 0.1f;		
	}
	
	public void InitFortAttack(ARMY_SIDE As)
	{
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs(Sce_Ps.Sce_PsFortBg);
		m_PsList.Add(Ps);
		Ps = InstantiatePs(Sce_Ps.Sce_FortFg);
		m_PsList.Add(Ps);
		Ps = InstantiatePs(Sce_Ps.Sce_FortFlag);
		// Plays flag animation 1 for North and 0 otherwise. The flag becomes element 2 of the list
		// (after background and foreground, before the border), which is the index IsPlaying
		// moves.
		Ps.PlayAnim(As == ARMY_SIDE.AS_North ? 1 : 0);
		m_fStartY = Ps.transform.position.y;
		m_PsList.Add(Ps);
		
		AddBorder();
		
		m_SceneSoundArray = new SceneSound[1];
		m_SceneSoundArray[0].nSndId = (int)Sce_Sound.Sce_SndFortAttack;
		m_SceneSoundArray[0].bPlayed = false;
		m_SceneSoundArray[0].bLoop = false;
		m_SceneSoundArray[0].fStartTime = 0.5f;
	}
	
	public void InitFortComplete(ARMY_SIDE As)
	{
		// Builds the same sprites and sound as the fort-attack scene; only the IsPlaying branch
		// differs, and that branch moves the flag.
		InitFortAttack(As);
	}
	//////////////////////////////////////////
	public PackedSprite InstantiatePs(Sce_Ps sType)
	{
		// Returns null when the value is past the end of m_SceArray or its slot is empty.
		int nId = (int)sType;
		if (nId < m_SceArray.Length && m_SceArray[nId] != null)
		{
			PackedSprite oNewPs = Instantiate(m_SceArray[nId]) as PackedSprite;
			Vector3 v3Scale = oNewPs.gameObject.transform.localScale;
			Vector3 v3Position = oNewPs.gameObject.transform.localPosition;
			// Assigning a parent keeps the world position, so the prefab's local scale and
			// position are reapplied to place the sprite the same way relative to the camera.
			if (m_MainCamera != null)
			{
				oNewPs.gameObject.transform.parent = m_MainCamera.transform;
				oNewPs.gameObject.transform.localScale = v3Scale;
				oNewPs.gameObject.transform.localPosition = v3Position;
			}
			return oNewPs;
		}
		return null;
	}
	
	/////////////////////////////////////////////////////////////////
	// MANEJO
	/////////////////////////////////////////////////////////////////
	public bool IsPlaying()
	{
		// Returns true while the current scene runs and false once it has ended or when no handled
		// scene is active. It also plays due sounds and moves sprites, so it must be polled every
		// frame.
		float fActualTimer = Time.time;
		PackedSprite[] aPsArray = m_PsList.ToArray();
		bool bFinished = false;
		int nStepAnim = 0;
		float fElapsedTime = fActualTimer - m_fAnimTimer;
		
		UpdateSound(fElapsedTime);
		
		switch (m_ActualScene)
		{
		case Sce_Type.Sce_BankOpen:
			if (m_AnimVariante == 0)
			{
				if (!aPsArray[0].IsAnimating())
				{
					bFinished = true;
				}
			}
			else
			{
				// Turns elapsed time into a step index plus the time spent inside that step. For
				// example, at 0.8 s the loop subtracts 0.6 (step 1, 0.2 left) and then 0.13 (step
				// 2, 0.07 left).
				while(nStepAnim < SOLDIER_ANIM_TIME.Length && fElapsedTime > SOLDIER_ANIM_TIME[nStepAnim])
				{
					fElapsedTime -= SOLDIER_ANIM_TIME[nStepAnim];
					nStepAnim++;
				}
				if (nStepAnim < SOLDIER_ANIM_TIME.Length)
				{
					switch(nStepAnim)
					{
					case 1:	if (nStepAnim != m_AnimStep)
							{
								aPsArray[1].PlayAnim(0);
								m_AnimStep = nStepAnim;
							}
							break;
					// Moves the soldier down from m_fStartY at SOLDIER_SPEED units per second;
					// 0.07 s into the step it is 42 units lower.
					case 2: Vector3 vPosition = aPsArray[1].transform.position;
							float fSpeed = SOLDIER_SPEED;
							vPosition.y = m_fStartY - fElapsedTime * fSpeed;
							aPsArray[1].transform.position = vPosition;
							break;
					}
				}
				// Ends after all three steps (2.0 s). The sprites are kept here for the bank-close
				// scene.
				if (fActualTimer - m_fAnimTimer > BANK_ANIM_TIME)
				{
					bFinished = true;
				}
			}
			if (bFinished)
			{
				m_ActualScene = Sce_Type.Sce_Count;
				return false;
			}
			return true;
		
		case Sce_Type.Sce_BankClose:
		case Sce_Type.Sce_TrainAttack:
		case Sce_Type.Sce_Battle:
			// These scenes end when the first sprite stops animating. Their looping sounds are
			// stopped together with the sprites.
			if (aPsArray.Length == 0 || (!aPsArray[0].IsAnimating()))
			{
				DestroyPs();
				StopSound(-1);
				return false;
			}
			return true;
			
		case Sce_Type.Sce_FortAttack:
			// Ends after a fixed 3 seconds. Only the sprites are removed; the single non-looping
			// sound is not stopped.
			if (fActualTimer - m_fAnimTimer > FORT_ANIM_TIME)
			{
				DestroyPs();
				return false;
			}
			return true;
		
		case Sce_Type.Sce_FortComplete:
			// Same step decomposition as the bank scene. Steps 0 and 3 leave the offset at 0, so
			// the flag rests at m_fStartY.
			while(nStepAnim < FORT_ANIM_TIMEARRAY.Length && fElapsedTime > FORT_ANIM_TIMEARRAY[nStepAnim])
			{
				fElapsedTime -= FORT_ANIM_TIMEARRAY[nStepAnim];
				nStepAnim++;
			}
			if (nStepAnim < FORT_ANIM_TIMEARRAY.Length)
			{
				Vector3 vPos = aPsArray[2].transform.position;
				float fOffset = 0;
				switch(nStepAnim)//Sube, Sube soldado, Baja soldado, Baja
				{
				case 2:
					PackedSprite AnimSprite = aPsArray[2];
					if (nStepAnim != m_AnimStep)
					{
						// Switches the flag between animations 0 and 1 once, when step 2 begins.
						AnimSprite.PlayAnim(AnimSprite.CurAnimIndex == 0 ? 1 : 0);
						m_AnimStep = nStepAnim;	
					}
					// The offset rises from -FORT_FLAG_MOVE back to 0. For example, at 1.9 s the
					// step has run 0.4 of its 0.8 s, which gives -30.
					fOffset = -(1 - fElapsedTime / FORT_ANIM_TIMEARRAY[2]) * FORT_FLAG_MOVE;//0 - 1
					break;
				case 1:	
					// The offset falls from 0 to -FORT_FLAG_MOVE. For example, at 1.1 s the step
					// has run 0.4 of its 0.8 s, which gives -30.
					fOffset = -(fElapsedTime / FORT_ANIM_TIMEARRAY[1]) * FORT_FLAG_MOVE;//0 - 1
					break;
				}
				vPos.y = m_fStartY + fOffset;
				aPsArray[2].transform.position = vPos;
			}
			if (fActualTimer - m_fAnimTimer > FORT_ANIM_TIME)
			{
				m_ActualScene = Sce_Type.Sce_Count;
				DestroyPs();
				return false;
			}
			return true;
		}
		// Reached for Sce_Count and for the train-move scene.
		return false;
	}
	///////////////////////////////////////////////////////////////
	/// SONIDOS
	/////////////////////////////////////////////////////////////
	public void UpdateSound(float fElapsedTime)
	{
		// Each entry fires once, on the first poll at or after its start time. It is marked played
		// even when PlaySound returns -1, so a sound with no free source is skipped rather than
		// retried.
		if (m_SceneSoundArray != null)
		{
			for(int i = 0; i < m_SceneSoundArray.Length; i++)
			{
				if (!m_SceneSoundArray[i].bPlayed && m_SceneSoundArray[i].fStartTime <= fElapsedTime)
				{
					m_SceneSoundArray[i].nChannel = PlaySound(m_SceneSoundArray[i].nSndId, m_SceneSoundArray[i].bLoop);
					m_SceneSoundArray[i].bPlayed = true;
				}
			}
		}
	}
	////////////////////////////////////////
	/// MONEY
	//////////////////////////////////////
	public Vector2 GetMoneyPosition(int nMoneyId)
	{
		PackedSprite[] aPsArray = m_PsList.ToArray();
		if (aPsArray.Length > 0 && nMoneyId >= 0)
		{
			// The base is the first sprite's local position plus its parent's local position. With
			// an empty list or a negative id the method returns Vector2.zero.
			Vector2 vPos = aPsArray[0].transform.localPosition + aPsArray[0].transform.parent.localPosition;
			// Bags fill five slots per layer, and each full layer shifts the next one by
			// (GOLD_OFFSETX, GOLD_OFFSETY). From bag 15 on, every bag shares the fourth layer. For
			// example, bag 7 uses slot (52,37) plus (5,1), giving (57,38), and bag 23 uses slot
			// (-11,-18) plus (15,3), giving (4,-15).
			int nStep = nMoneyId % 5;
			int nHeight = Mathf.Min(nMoneyId / 5, 3);//4 bolsas de altura máxima para que haga efecto, las que exceden se añaden en la última
			vPos += m_GoldBagOffset[nStep];
			vPos.x += nHeight * GOLD_OFFSETX;
			vPos.y += nHeight * GOLD_OFFSETY;
			return vPos;
		}
		return Vector2.zero;
	}
	
	public void AddMoney(int nMoneyId)
	{
		PackedSprite Ps = InstantiatePs(Sce_Ps.Sce_PsMoney);
		if (Ps != null)
		{
			Vector3 vPos = GetMoneyPosition(nMoneyId);
			vPos.z = GOLD_Z;
			// Subtracting the parent's local position undoes the one GetMoneyPosition added, so
			// the bag's local position is the bank's position plus the slot offset, with z fixed
			// at GOLD_Z.
			Ps.transform.localPosition = vPos - Ps.transform.parent.localPosition;//El padre tendrá su escala - escala
			m_PsList.Add(Ps);
		}
	}
}

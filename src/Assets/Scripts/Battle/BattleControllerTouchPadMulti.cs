/*
 * Turns one player's on-screen buttons and directional touch pad into army commands each frame.
 * The constructor finds that player's widgets by name prefix and wires button callbacks that only
 * set press flags. Update then consumes those flags, with a retreat press ending the frame early.
 * It also turns pointer positions into a directional bitmask for movement, and polls the fire
 * button's state to start and stop firing.
 */
using UnityEngine;

public class BattleControllerTouchPadMulti : BattleController
{
		/// <summary>
		/// Values index m_ActionBtnArray, and Btn_Count sizes it, so any new button must be added
		/// before Btn_Count.
		/// </summary>
		public enum TPMultiBattleBtnType{
			Btn_Fire,
			Btn_Formation,
			Btn_Retreat,
			Btn_Select,
			Btn_Count,
		};
	
		public GameObject m_TouchPadObject;

		public UIActionBtn[] m_ActionBtnArray;
		
		public UIActionBtn m_RetreatButton;
		public UIActionBtn m_FormationButton;
		public UIActionBtn m_SelectionButton;

		public PackedSprite m_ArrowSprite;

		public bool m_bRetreatPress = false;
		public bool m_bFormationPress = false;
		public bool m_bFirePress = false;
		public bool m_bSelectPress = false;
		public bool m_bIsMoving = false;

		/// <summary>
		/// Prepended to every scene object name looked up in InitObject, so each controller finds
		/// its own player's widgets, e.g. "P1_FireButton".
		/// </summary>
		public string m_sPrefixe = "P1_";

		public BattleControllerTouchPadMulti(GameObject Tp, string sPrefixe)
		{
			m_sPrefixe = sPrefixe;
			m_TouchPadObject = Tp;
			InitObject();
		}

		public void InitObject()
		{
			if (m_TouchPadObject != null)
			{
				m_TouchPadObject.SetActiveRecursively(true);
				m_ActionBtnArray = new UIActionBtn[(int)TPMultiBattleBtnType.Btn_Count];

				// The fire button gets no callback; Update polls its control state instead, so
				// firing can last while the button is held.
				m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Fire] = GameObject.Find(m_sPrefixe + "FireButton").GetComponent<UIActionBtn>();

				m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Formation] = GameObject.Find(m_sPrefixe + "FormationButton").GetComponent<UIActionBtn>();
				if(m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Formation] != null)
				{
					m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Formation].SetValueChangedDelegate(OnFormationPress);
				}
				
				m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Retreat] = GameObject.Find(m_sPrefixe + "RetreatButton").GetComponent<UIActionBtn>();
				if(m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Retreat] != null)
				{
					m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Retreat].SetValueChangedDelegate(OnRetreatPress);
				}
				
				m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Select] = GameObject.Find(m_sPrefixe + "SelectionButton").GetComponent<UIActionBtn>();
				if(m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Select] != null)
				{
					m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Select].SetValueChangedDelegate(OnSelectPress);
				}
			
				m_ArrowSprite = GameObject.Find(m_sPrefixe + "TouchArrow").GetComponent<PackedSprite>();
				
				// Clears presses from before setup; m_bFirePress is left unchanged here.
				m_bRetreatPress = false;
				m_bFormationPress = false;
				m_bSelectPress = false;
				m_bIsMoving = false;
			}
		}

		/// <summary>
		/// Callbacks only raise a flag; the next Update runs the action and clears the flag.
		/// </summary>
		public void OnRetreatPress(IUIObject obj)
		{
			m_bRetreatPress = true;
		}

		public void OnFormationPress(IUIObject obj)
		{
			m_bFormationPress = true;
		}

		public void OnSelectPress(IUIObject obj)
		{
			m_bSelectPress = true;
		}

		public override void Update(Army pArmy,Army pOpponent,BattleField map)
		{
			// A retreat uses up the whole frame: movement, formation, selection and fire are all
			// skipped until the next Update.
			if(m_bRetreatPress)
			{
				m_bRetreatPress = false;
				pArmy.Retreat();
				return;
			}
			ManageAllTouchs(pArmy);
			if(m_bFormationPress)
			{
				m_bFormationPress = false;
				pArmy.Reorganize();
			}
			if(m_bSelectPress)
			{
				m_bSelectPress = false;
				pArmy.ChangeSelection(1);
			}
			if(m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Fire] != null)
			{
				// Fire is sent every frame while the button is held; EndFire is sent once, on the
				// first frame after release, because m_bFirePress guards it.
				if(m_ActionBtnArray[(int)TPMultiBattleBtnType.Btn_Fire].controlState == UIButton.CONTROL_STATE.ACTIVE)
				{
					m_bFirePress = true;
					pArmy.Fire();
				}
				else
				{
					if(m_bFirePress)
					{
						m_bFirePress = false;
						pArmy.EndFire();
					}
				}
			}
		}

		public void ManageAllTouchs(Army pArmy)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if(Input.touchCount > 0)
				{
					// Each touch is handled on its own, so several touches can issue several Move
					// calls in one frame.
					foreach(Touch touch in Input.touches) 
					{
						ManageTouchAtPosition(new Vector2(touch.position.x - 512f,touch.position.y - 384f),pArmy,touch.phase == TouchPhase.Began);
					}
				}
			}
			else
			{
				// Without touch input, the held left mouse button acts as a single touch.
				if(Input.GetMouseButton(0) == true)
				{
					ManageTouchAtPosition(new Vector2(Input.mousePosition.x - 512f,Input.mousePosition.y - 384f),pArmy,Input.GetMouseButtonDown(0));
				}
			}
		}

		public void ManageTouchAtPosition(Vector2 vPos,Army pArmy,bool bPress)
		{
			// Move is called even when the point misses the pad, with a mask of 0.
			int iMoveMask = GetMoveMask(vPos);
			
			pArmy.Move(iMoveMask);
		}

		public int GetMoveMask(Vector2 vPos)
		{
			float fXMin = 0;
			float fYMin = 0;
			float fWidthArrow = 0;
			float fHeightArrow = 0;
			int iRetMask = 0;
			
			fWidthArrow = m_ArrowSprite.width;
			fHeightArrow = m_ArrowSprite.height;
			
			fXMin = m_ArrowSprite.transform.position.x - fWidthArrow/2 + 10000;
			fYMin = m_ArrowSprite.transform.position.y - fHeightArrow/2;
			
			// Points outside a rectangle the size of the arrow sprite return 0.
			if(vPos.x >= fXMin && vPos.x <= fXMin + fWidthArrow && vPos.y >= fYMin && vPos.y <= fYMin + fHeightArrow)
			{
				float fTouchXOffset = vPos.x - (m_ArrowSprite.transform.position.x + 10000);
				float fTouchYOffset = vPos.y - m_ArrowSprite.transform.position.y;
				
				// One axis wins alone only if its offset is more than twice the other's; otherwise
				// both bits are set. Example: offset (30, -10) gives Right, while (30, -20) gives
				// Right|Down.
				if(Mathf.Abs(fTouchXOffset ) > 2f * Mathf.Abs(fTouchYOffset) )
				{
					iRetMask = fTouchXOffset < 0 ? ARROW_MASK.AM_Left : ARROW_MASK.AM_Right;
				}else if(Mathf.Abs(fTouchYOffset ) > 2f * Mathf.Abs(fTouchXOffset) )
				{
					iRetMask = fTouchYOffset < 0 ? ARROW_MASK.AM_Down : ARROW_MASK.AM_Up;
				}
				else
				{
					// A zero offset on an axis counts as Right or Up, so the exact centre gives
					// Right|Up.
					iRetMask |= fTouchXOffset < 0 ? ARROW_MASK.AM_Left : ARROW_MASK.AM_Right;
					iRetMask |= fTouchYOffset < 0 ? ARROW_MASK.AM_Down : ARROW_MASK.AM_Up;
				}
			}
			
			return iRetMask;		
		}
}

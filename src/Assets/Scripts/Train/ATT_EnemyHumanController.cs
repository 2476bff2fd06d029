/*
 * Turns arrow presses into enemy jumps. Each update runs the base per-enemy updates, then scans
 * the arrows. An arrow counts as pressed when its button is active or, with labels shown, when its
 * assigned key or fire button is held. The first new press sends the jump-ready enemy horizontally
 * nearest to the arrow into the wagon and placement that arrow stands for. A per-arrow latch
 * allows one jump per press until it is released.
 */
using UnityEngine;

public class ATT_EnemyHumanController : ATT_EnemyActionsArray
{
    UIActionBtn[] m_arrowBtnArray;
    SpriteText[] m_arrowLabelArray;
    /// <summary>
    /// Seven key names. Arrows are assigned keys in turn from their absolute placement, wrapping
    /// after seven.
    /// </summary>
    string[] m_sKeyOnArrowArray = { "up", "left", "down", "right", "fire1", "fire2", "fire3" };
    int m_nArrowCount;
    bool m_bUseArrowLabels;
    int m_nNumFirstArrowPlacement;
    int m_nNumFirstArrowWagon;
    /// <summary>
    /// Per-arrow latch, set when a press has made an enemy jump and cleared when the arrow is
    /// released.
    /// </summary>
    bool[] m_bHasEnemyJumpedArray;

    public ATT_EnemyHumanController(ATT_Enemy[] enemies, float fPlayerPosX, GameObject[] arrowArray, bool bIsMouseCtrl)
        : base(enemies, fPlayerPosX)
    {
        if (arrowArray != null)
        {
            m_nArrowCount = arrowArray.Length;
        }
        if (m_nArrowCount > 0)
        {
            m_arrowBtnArray = new UIActionBtn[m_nArrowCount];
            m_arrowLabelArray = new SpriteText[m_nArrowCount];
            m_bHasEnemyJumpedArray = new bool[m_nArrowCount];
        }
        // Labels are used only when not on mouse control. Under mouse control they are blanked
        // once here.
        m_bUseArrowLabels = !bIsMouseCtrl;
        // Assumes arrowArray has no null entries; a missing button or label component is tolerated
        // later.
        for (int i = 0; i < m_nArrowCount; ++i)
        {
            m_arrowBtnArray[i] = arrowArray[i].GetComponentInChildren<UIActionBtn>();
            m_arrowLabelArray[i] = arrowArray[i].GetComponentInChildren<SpriteText>();
            if (!m_bUseArrowLabels && m_arrowLabelArray[i] != null)
            {
                m_arrowLabelArray[i].Text = string.Empty;
            }
            m_bHasEnemyJumpedArray[i] = false;
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        m_arrowBtnArray = null;
        m_arrowLabelArray = null;
        m_sKeyOnArrowArray = null;
        m_bHasEnemyJumpedArray = null;
    }

    public override void UpdateActions()
    {
        base.UpdateActions();

        // Human CONTROLLER : arrows are associated for jumps
        if (m_arrowBtnArray != null && m_arrowLabelArray != null)
        {
            for (int i = 0; i < m_nArrowCount; ++i)
            {
                if (m_arrowBtnArray[i] != null)
                {
                    bool bPressed = false;
                    if (m_bUseArrowLabels && m_arrowLabelArray[i] != null)
                    {
                        // Example: first wagon 1, m_nEnemyByWagonMax 3, first placement 0 and
                        // arrow 2 give (3 + 0 + 2) % 7 = 5, which is "fire2".
                        int nKeyNum = (m_nNumFirstArrowWagon * ATT_Engine.m_nEnemyByWagonMax + m_nNumFirstArrowPlacement + i) % m_sKeyOnArrowArray.Length;
                        string sKey = m_sKeyOnArrowArray[nKeyNum];
                        m_arrowLabelArray[i].Text = sKey;
                        if ((sKey == "up" && Input.GetKey(KeyCode.UpArrow)) ||
                            (sKey == "left" && Input.GetKey(KeyCode.LeftArrow)) ||
                            (sKey == "down" && Input.GetKey(KeyCode.DownArrow)) ||
                            (sKey == "right" && Input.GetKey(KeyCode.RightArrow)) ||
                            (sKey == "fire1" && Input.GetButton("Fire1")) ||
                            (sKey == "fire2" && Input.GetButton("Fire2")) ||
                            (sKey == "fire3" && Input.GetButton("Fire3")) ||
                            (m_arrowBtnArray[i].controlState == UIButton.CONTROL_STATE.ACTIVE))
                        {
                            bPressed = true;
                        }
                    }
                    // An active button counts as a press even when labels are not used, so mouse
                    // clicks work.
                    if (m_arrowBtnArray[i].controlState == UIButton.CONTROL_STATE.ACTIVE)
                    {
                        bPressed = true;
                    }

                    if (bPressed)
                    {
                        if (!m_bHasEnemyJumpedArray[i])
                        {
                            // The button's local X is shifted by half the screen width so it can
                            // be compared with enemy X.
                            float fArrowX = m_arrowBtnArray[i].transform.localPosition.x + Tools.GetSuperCameraScreenWidth() / 2.0f;
                            
                            // The starting distance is the whole train's width, so any jump-ready
                            // enemy on the train can be chosen.
                            float fDistMin = Tools.GetSuperCameraScreenWidth() * ATT_Engine.Instance.Params.m_nWagonCount;
                            int nNumEnemyMin = -1;

                            for (int j = 0; j < m_nEnemyCount; ++j)
                            {
                                ATT_EnemyActions controller = m_actionArray[j];
                                ATT_Enemy enemy = controller.m_enemy;
                                if (controller.CanJump())
                                {
                                    float fDistX = Mathf.Abs(fArrowX - enemy.GetX());
                                    if (fDistX < fDistMin)
                                    {
                                        nNumEnemyMin = j;
                                        fDistMin = fDistX;
                                    }
                                }
                            }
                            if (nNumEnemyMin != -1)
                            {
                                ATT_EnemyActions controller = m_actionArray[nNumEnemyMin];
                                ATT_Enemy enemy = controller.m_enemy;
                                
                                // Compute jump necessities
                                ATT_Wagon wagon = ATT_Engine.Instance.GetWagon(m_nNumFirstArrowWagon);
                                // Placements per wagon are the smaller of the engine's maximum and
                                // the first arrow wagon's window count. With 3 per wagon, first
                                // placement 2 and arrow 1, this gives placement 0 in the next
                                // wagon.
                                int nPlacementArrowInWagon = Mathf.Min(ATT_Engine.m_nEnemyByWagonMax, wagon.GetWindowCount());
                                int nNumPlacement = (m_nNumFirstArrowPlacement + i) % nPlacementArrowInWagon;
                                int nNumWagon = m_nNumFirstArrowWagon + (m_nNumFirstArrowPlacement + i) / nPlacementArrowInWagon;
                                wagon = ATT_Engine.Instance.GetWagon(nNumWagon);

                                // The jump type comes from the target wagon, not from the enemy's
                                // current one.
                                if (controller.Action(wagon.IsWagonWithoutWindows() ?
                                    ATT_EnemyActions.ENEMY_ACTION.EA_ROOF_JUMP :
                                    ATT_EnemyActions.ENEMY_ACTION.EA_JUMP))
                                {
                                    // Only after the enemy accepts the jump is it moved, the arrow
                                    // latched and the arrow marked as used.
                                    enemy.ChangeWagon(nNumWagon, nNumPlacement);
                                    m_bHasEnemyJumpedArray[i] = true;
                                    ATT_Engine.Instance.UseArrow(nNumWagon, nNumPlacement);
                                    // This leaves the arrow loop, so at most one jump is made per
                                    // update. Later arrows are not looked at until the next
                                    // update.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (m_arrowBtnArray[i].controlState == UIButton.CONTROL_STATE.ACTIVE)
                        {
                            m_arrowBtnArray[i].SetControlState(UIButton.CONTROL_STATE.NORMAL);
                        }
                        // Releasing the arrow clears the latch, so the next press can send another
                        // enemy.
                        m_bHasEnemyJumpedArray[i] = false;
                    }
                }
            }
        }
    }

    public override void SetFirstArrowWagon(int nNumWagon)
    {
        m_nNumFirstArrowWagon = nNumWagon;
    }

    public override void SetFirstArrowPlacement(int nNumPlacement)
    {
        m_nNumFirstArrowPlacement = nNumPlacement;
    }
}

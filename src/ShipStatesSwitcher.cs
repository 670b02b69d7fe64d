/*
 * Shows one build stage of a ship by switching on or off the GameObjects of eight sprite parts
 * assigned in the Inspector. The enum and int SetState overloads both hand off to SetState1
 * through SetState4. Each of these records its stage number in m_currentStateIndex and then sets
 * every part, so no part keeps a flag from an earlier stage. EnableAll and DisableAll store
 * int.MaxValue or int.MinValue in place of a stage number. Every part must be assigned, or
 * reaching .gameObject on an empty field fails partway through a switch.
 */
#region Using Directives

using System;

using UnityEngine;

#endregion

[ExecuteInEditMode]
public class ShipStatesSwitcher : MonoBehaviour {
    #region Fields

    [SerializeField]
    private SpriteRenderer m_hullBroken;

    [SerializeField]
    private SpriteRenderer m_hullFixed;

    [SerializeField]
    private SpriteRenderer m_scaffoldFront;

    [SerializeField]
    private SpriteRenderer m_scaffoldBack;

    [SerializeField]
    private SpriteRenderer m_mast1;

    [SerializeField]
    private SpriteRenderer m_mast2;

    [SerializeField]
    private SpriteRenderer m_sails;

    [SerializeField]
    private SpriteRenderer m_wheel;

    /// <summary>
    /// Stays 0 until a setter runs, then holds 1–4 for a stage, int.MaxValue after EnableAll or
    /// int.MinValue after DisableAll.
    /// </summary>
    private int m_currentStateIndex;

    #endregion

    #region Properties

    public int CurrentStateIndex {
        get { return m_currentStateIndex; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Unknown changes neither the parts nor the index, while a cast value outside the named
    /// members throws.
    /// </summary>
    public void SetState(ShipGraphicsState state) {
        switch (state) {
            case ShipGraphicsState.Unknown:
                break;
            case ShipGraphicsState.State1:
                SetState1();
                break;
            case ShipGraphicsState.State2:
                SetState2();
                break;
            case ShipGraphicsState.State3:
                SetState3();
                break;
            case ShipGraphicsState.State4:
                SetState4();
                break;
            default:
                throw new ArgumentOutOfRangeException("state", state, null);
        }
    }

    /// <summary>
    /// Broken hull under scaffolding with both masts, with no sails and no wheel.
    /// </summary>
    public void SetState1() {
        m_currentStateIndex = 1;

        m_hullBroken.gameObject.SetActive(true);
        m_hullFixed.gameObject.SetActive(false);

        m_scaffoldFront.gameObject.SetActive(true);
        m_scaffoldBack.gameObject.SetActive(true);

        m_mast1.gameObject.SetActive(true);
        m_mast2.gameObject.SetActive(true);
        m_sails.gameObject.SetActive(false);

        m_wheel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Matches stage 1 except that the fixed hull replaces the broken one.
    /// </summary>
    public void SetState2() {
        m_currentStateIndex = 2;

        m_hullBroken.gameObject.SetActive(false);
        m_hullFixed.gameObject.SetActive(true);

        m_scaffoldFront.gameObject.SetActive(true);
        m_scaffoldBack.gameObject.SetActive(true);

        m_mast1.gameObject.SetActive(true);
        m_mast2.gameObject.SetActive(true);
        m_sails.gameObject.SetActive(false);

        m_wheel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sails replace the two masts while the scaffolding stays up.
    /// </summary>
    public void SetState3() {
        m_currentStateIndex = 3;

        m_hullBroken.gameObject.SetActive(false);
        m_hullFixed.gameObject.SetActive(true);

        m_scaffoldFront.gameObject.SetActive(true);
        m_scaffoldBack.gameObject.SetActive(true);

        m_mast1.gameObject.SetActive(false);
        m_mast2.gameObject.SetActive(false);
        m_sails.gameObject.SetActive(true);

        m_wheel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The only stage without scaffolding and the only one that shows the wheel.
    /// </summary>
    public void SetState4() {
        m_currentStateIndex = 4;

        m_hullBroken.gameObject.SetActive(false);
        m_hullFixed.gameObject.SetActive(true);

        m_scaffoldFront.gameObject.SetActive(false);
        m_scaffoldBack.gameObject.SetActive(false);

        m_mast1.gameObject.SetActive(false);
        m_mast2.gameObject.SetActive(false);
        m_sails.gameObject.SetActive(true);

        m_wheel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike the enum overload, values other than 1–4 are ignored without an error, so 0, 5,
    /// int.MaxValue or int.MinValue leave every part and the index unchanged.
    /// </summary>
    public void SetState(int index){
      switch(index){
        case 1:
          SetState1();
          break;
        case 2:
          SetState2();
          break;
        case 3:
          SetState3();
          break;
        case 4:
          SetState4();
          break;
      }
    }

    /// <summary>
    /// Turns both hull variants on together, which no stage does, and the int.MaxValue sentinel
    /// keeps this apart from stage numbers.
    /// </summary>
    public void EnableAll() {
        m_currentStateIndex = int.MaxValue;

        m_hullBroken.gameObject.SetActive(true);
        m_hullFixed.gameObject.SetActive(true);

        m_scaffoldFront.gameObject.SetActive(true);
        m_scaffoldBack.gameObject.SetActive(true);

        m_mast1.gameObject.SetActive(true);
        m_mast2.gameObject.SetActive(true);
        m_sails.gameObject.SetActive(true);

        m_wheel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every part, and the int.MinValue marker is ignored if it is later passed to
    /// SetState(int).
    /// </summary>
    public void DisableAll() {
        m_currentStateIndex = int.MinValue;

        m_hullBroken.gameObject.SetActive(false);
        m_hullFixed.gameObject.SetActive(false);

        m_scaffoldFront.gameObject.SetActive(false);
        m_scaffoldBack.gameObject.SetActive(false);

        m_mast1.gameObject.SetActive(false);
        m_mast2.gameObject.SetActive(false);
        m_sails.gameObject.SetActive(false);

        m_wheel.gameObject.SetActive(false);
    }

    #endregion
}

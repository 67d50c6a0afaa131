/*
 * Shows a tooltip entity when one of eight named scene objects gets an enter event and hides it on
 * the matching exit event. StartComponent calls Init, which finds each object's Interactable and
 * registers an enter and exit handler pair for it through MRTKButtonListener, and then resets and
 * hides the Env entity. Each handler passes a fixed entity name, the object's name plus "ToolTip",
 * to DisplayEntity. EndComponent unregisters the same handler pairs, so it depends on the fields
 * Init filled.
 */
using Microsoft.MixedReality.Toolkit.UI;
using DG.Tweening;
using DltFramework;
using UnityEngine;

public class DeviceToolTipSceneComponent : SceneComponent
{
    /// <summary>
    /// The eight Interactable fields are set only in Init and read in EndComponent. Each one pairs
    /// with one Enter/Exit handler pair below and one tooltip entity name, so "shuib_1" pairs with
    /// "shuib_1ToolTip".
    /// </summary>
    private Interactable ltsx_shuixInteractable;
    private Interactable shuib_2Interactable;
    private Interactable shuib_1Interactable;
    private Interactable ltsx_kqysjInteractable;
    private Interactable ltsx_huanccInteractable;
    private Interactable ltsx_gaowcInteractable;
    private Interactable ltsx_djbInteractable;
    private Interactable ltsx_gaowgInteractable;

    public override void StartComponent()
    {
        // Init runs before Env is hidden. GameObject.Find returns only active objects, so each of
        // the eight named objects must be active at this point or its lookup fails.
        Init();
        // Env's scale is reset to one and the entity is then hidden, so this component starts with
        // Env invisible at unit scale.
        GetEntity<Transform>("Env").localScale = Vector3.one;
        DisplayEntity(false, "Env");
    }

    [AddListenerEvent]
    private void Init()
    {
        ltsx_shuixInteractable = GameObject.Find("ltsx_shuix").GetComponent<Interactable>();
        shuib_2Interactable = GameObject.Find("shuib_2").GetComponent<Interactable>();
        shuib_1Interactable = GameObject.Find("shuib_1").GetComponent<Interactable>();
        ltsx_kqysjInteractable = GameObject.Find("ltsx_kqysj").GetComponent<Interactable>();
        ltsx_huanccInteractable = GameObject.Find("ltsx_huancc").GetComponent<Interactable>();
        ltsx_gaowcInteractable = GameObject.Find("ltsx_gaowc").GetComponent<Interactable>();
        ltsx_djbInteractable = GameObject.Find("ltsx_djb").GetComponent<Interactable>();
        ltsx_gaowgInteractable = GameObject.Find("ltsx_gaowg").GetComponent<Interactable>();
        // The second argument is null and the last two are empty delegates, so only the enter and
        // exit callbacks do any work. The same call shape repeats for each of the eight objects.
        MRTKButtonListener.AddListener(ltsx_shuixInteractable,
            null,
            OnLtsx_shuixEnter,
            OnLtsx_shuixExit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(shuib_2Interactable,
            null,
            OnShuib_2Enter,
            OnShuib_2Exit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(shuib_1Interactable,
            null,
            OnShuib_1Enter,
            OnShuib_1Exit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(ltsx_kqysjInteractable,
            null,
            OnLtsx_kqysjEnter,
            OnLtsx_kqysjExit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(ltsx_huanccInteractable,
            null,
            OnLtsx_huanccEnter,
            OnLtsx_huanccExit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(ltsx_gaowcInteractable,
            null,
            OnLtsx_gaowcEnter,
            OnLtsx_gaowcExit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(ltsx_djbInteractable,
            null,
            OnLtsx_djbEnter,
            OnLtsx_djbExit,
            delegate { },
            delegate { });
        MRTKButtonListener.AddListener(ltsx_gaowgInteractable,
            null,
            OnLtsx_gaowgEnter,
            OnLtsx_gaowgExit,
            delegate { },
            delegate { });
    }

    /// <summary>
    /// Each Enter/Exit pair below only forwards a fixed entity name to ShowToolTip or HideToolTip.
    /// Adding an object takes a field, a lookup, a pair here, and matching AddListener and
    /// RemoveListener calls.
    /// </summary>
    private void OnLtsx_shuixEnter()
    {
        ShowToolTip("ltsx_shuixToolTip");
    }

    private void OnLtsx_shuixExit()
    {
        HideToolTip("ltsx_shuixToolTip");
    }

    private void OnShuib_2Enter()
    {
        ShowToolTip("shuib_2ToolTip");
    }

    private void OnShuib_2Exit()
    {
        HideToolTip("shuib_2ToolTip");
    }

    private void OnShuib_1Enter()
    {
        ShowToolTip("shuib_1ToolTip");
    }

    private void OnShuib_1Exit()
    {
        HideToolTip("shuib_1ToolTip");
    }

    private void OnLtsx_kqysjEnter()
    {
        ShowToolTip("ltsx_kqysjToolTip");
    }

    private void OnLtsx_kqysjExit()
    {
        HideToolTip("ltsx_kqysjToolTip");
    }

    private void OnLtsx_huanccEnter()
    {
        ShowToolTip("ltsx_huanccToolTip");
    }

    private void OnLtsx_huanccExit()
    {
        HideToolTip("ltsx_huanccToolTip");
    }

    private void OnLtsx_gaowcEnter()
    {
        ShowToolTip("ltsx_gaowcToolTip");
    }

    private void OnLtsx_gaowcExit()
    {
        HideToolTip("ltsx_gaowcToolTip");
    }

    private void OnLtsx_djbEnter()
    {
        ShowToolTip("ltsx_djbToolTip");
    }

    private void OnLtsx_djbExit()
    {
        HideToolTip("ltsx_djbToolTip");
    }

    private void OnLtsx_gaowgEnter()
    {
        ShowToolTip("ltsx_gaowgToolTip");
    }

    private void OnLtsx_gaowgExit()
    {
        HideToolTip("ltsx_gaowgToolTip");
    }

    /// <summary>
    /// ShowToolTip and HideToolTip differ only in the flag they pass to DisplayEntity: true shows
    /// the entity and false hides it.
    /// </summary>
    private void ShowToolTip(string toolTipEntity)
    {
        DisplayEntity(true, toolTipEntity);
    }

    private void HideToolTip(string toolTipEntity)
    {
        DisplayEntity(false, toolTipEntity);
    }

    public override void EndComponent()
    {
        // Listeners are removed only when all eight fields are set. If any field is null, for
        // example because Init never ran to the end, the method returns and none of the eight
        // listener pairs is removed.
        if (ltsx_shuixInteractable == null ||
            shuib_2Interactable == null ||
            shuib_1Interactable == null ||
            ltsx_kqysjInteractable == null ||
            ltsx_huanccInteractable == null ||
            ltsx_gaowcInteractable == null ||
            ltsx_djbInteractable == null ||
            ltsx_gaowgInteractable == null)
            return;
        // Removal passes the same method groups that Init added for enter and exit. Delegates
        // built from the same method and target compare equal, so a listener list can match them
        // against the ones it stored.
        MRTKButtonListener.RemoveListener(ltsx_shuixInteractable,
            null,
            OnLtsx_shuixEnter,
            OnLtsx_shuixExit,
            null,
            null);
        MRTKButtonListener.RemoveListener(shuib_2Interactable,
            null,
            OnShuib_2Enter,
            OnShuib_2Exit,
            null,
            null);
        MRTKButtonListener.RemoveListener(shuib_1Interactable,
            null,
            OnShuib_1Enter,
            OnShuib_1Exit,
            null,
            null);
        MRTKButtonListener.RemoveListener(ltsx_kqysjInteractable,
            null,
            OnLtsx_kqysjEnter,
            OnLtsx_kqysjExit,
            null,
            null);
        MRTKButtonListener.RemoveListener(ltsx_huanccInteractable,
            null,
            OnLtsx_huanccEnter,
            OnLtsx_huanccExit,
            null,
            null);
        MRTKButtonListener.RemoveListener(ltsx_gaowcInteractable,
            null,
            OnLtsx_gaowcEnter,
            OnLtsx_gaowcExit,
            null,
            null);
        MRTKButtonListener.RemoveListener(ltsx_djbInteractable,
            null,
            OnLtsx_djbEnter,
            OnLtsx_djbExit,
            null,
            null);
        MRTKButtonListener.RemoveListener(ltsx_gaowgInteractable,
            null,
            OnLtsx_gaowgEnter,
            OnLtsx_gaowgExit,
            null,
            null);
    }
}

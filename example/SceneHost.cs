using System.Collections.Generic;
using System.Linq;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

/// <summary>
/// The engine's part of a run, and no more: a scene of blank entities with the components the
/// scene scripts look up (no art, no scene file), the scene components started as the framework
/// does, and the user's click, touch and hover.
/// </summary>
public class SceneHost
{
    /// <summary>
    /// The eight machine parts that show a label while hovered.
    /// </summary>
    public static readonly string[] Parts = { "ltsx_shuix", "shuib_2", "shuib_1", "ltsx_kqysj", "ltsx_huancc", "ltsx_gaowc", "ltsx_djb", "ltsx_gaowg" };

    /// <summary>
    /// Shown at the start: the frame, the operable parts and the pipes that the accidents hide.
    /// </summary>
    private static readonly string[] ShownAtStart =
    {
        "Clone", "Env", "SX_changf", "SX_czdn", "SX_ltsx", "Frame", "Pipe", "Gate",
        "xfm_peij_21", "xfm_peij_30", "xfm_peij_24", "zhafa_pj_8", "mangban", "qiufa_pj_7", "qiufa_pj_7 1", "zhafa_pj_8 2",
        "in", "qizhi (7)", "qiwan (6)", "zhiguan (52)", "zhiguan (53)", "zhiguan (54)", "wantou (36)", "wantou (37)", "tx4-3",
    };

    /// <summary>
    /// Hidden at the start: the labels, the leak effect and what the accidents show.
    /// </summary>
    private static readonly string[] HiddenAtStart =
    {
        "Leak", "tx2-2", "tx2-3", "tx15-1", "tx15-2", "tx15-3", "tx15-4", "tx15-5",
        "tx12-2", "qizhi (10)", "zhiguan (23)", "zhiguan (24)", "zhiguan (29)", "zhiguan (31)", "zhiguan (32)", "zhiguan (33)",
        "zhiguan (34)", "zhiguan (35)", "zhiguan (36)", "wantou (35)", "wantou (20)", "wantou (21)", "wantou (22)", "wantou (23)",
        "tx13", "tx4-2", "qizhi (5)", "tx16-1", "out", "qizhi (6)", "qiwan (5)",
        "zhiguan (37)", "zhiguan (38)", "zhiguan (51)", "wantou (24)", "wantou (25)", "tx6", "tx4-4",
    };

    public readonly Dictionary<string, GameObject> entities = new Dictionary<string, GameObject>();
    public readonly Material outlineMaterial = new Material { name = "Outline" };
    public readonly DeviceToolTipSceneComponent deviceToolTip;
    public readonly ModelSelectSceneComponent modelSelect;

    /// <summary>
    /// Starts an empty scene, builds the entities and starts the scene components.
    /// </summary>
    public SceneHost(OperationModel operationModel)
    {
        PlayerLoop.NewScene();
        foreach (string entityName in ShownAtStart.Concat(Parts))
        {
            AddEntity(entityName, true);
        }
        foreach (string entityName in HiddenAtStart.Concat(Parts.Select(part => part + "ToolTip")))
        {
            AddEntity(entityName, false);
        }

        // The poses that the accidents' Reverts put back.
        entities["xfm_peij_21"].transform.localEulerAngles = new Vector3(90, -90, 0);
        entities["xfm_peij_30"].transform.localEulerAngles = new Vector3(0, -90, 90);
        entities["zhafa_pj_8"].transform.localEulerAngles = new Vector3(0, 0, 90);
        entities["mangban"].transform.localPosition = operationModel == OperationModel.Offline
            ? new Vector3(3.0161f, 1.7223f, 2.8249f)
            : new Vector3(0.2721809f, 0.4368708f, 1.335466f);

        GameObject scene = new GameObject("Scene");
        modelSelect = scene.AddComponent<ModelSelectSceneComponent>();
        modelSelect.operationModel = operationModel;
        deviceToolTip = scene.AddComponent<DeviceToolTipSceneComponent>();
        TypicalAccidentOperationSceneComponent typicalAccident = scene.AddComponent<TypicalAccidentOperationSceneComponent>();
        typicalAccident.transparentMaterial = new Material { name = "Transparent" };
        foreach (SceneComponent sceneComponent in new SceneComponent[] { modelSelect, deviceToolTip, typicalAccident })
        {
            sceneComponent.StartComponent();
        }
    }

    /// <summary>
    /// A typical accident of a few entities and one gate.
    /// </summary>
    public static TypicalAccidentData AccidentData()
    {
        TypicalAccidentData data = new TypicalAccidentData
        {
            abnormalPhenomenonAudioName = "异常现象",
            faultCauseAnalysisAudioName = "故障原因分析",
            faultHandlingMethodsAudioName = "故障处置方法",
        };
        data.frameEntityName.Add("Frame");
        data.abnormalPhenomenonEntityName.Add("Pipe");
        data.abnormalPhenomenonEffectEntityName.Add("Leak");
        data.gateList.Add(new Gate { entityName = "Gate", rotate = new Vector3(0, 90, 0) });
        return data;
    }

    /// <summary>
    /// Calls an [AddListenerEvent] method of TypicalAccidentOperationSceneComponent, as the app's flow does.
    /// </summary>
    public object Call(string eventName, params object[] parameters)
    {
        return ListenerFrameComponent.Instance.Call(nameof(TypicalAccidentOperationSceneComponent), eventName, parameters);
    }

    public void Click(string entityName)
    {
        entities[entityName].GetComponent<Interactable>().OnClick.Invoke();
    }

    public void Touch(string entityName)
    {
        ((InteractableOnTouchReceiver)entities[entityName].GetComponent<Interactable>().InteractableEvents[0].Receiver).OnTouchStart.Invoke();
    }

    /// <summary>
    /// The hand or gaze entering (true) or leaving (false) the part.
    /// </summary>
    public void Hover(string part, bool enter)
    {
        InteractableOnFocusReceiver focus = entities[part].GetComponent<Interactable>().GetReceiver<InteractableOnFocusReceiver>();
        (enter ? focus.OnFocusOn : focus.OnFocusOff).Invoke();
    }

    public bool Shown(string entityName)
    {
        return entities[entityName].activeSelf;
    }

    public Vector3 Angles(string entityName)
    {
        return entities[entityName].transform.localEulerAngles;
    }

    public Material[] Materials(string entityName)
    {
        return entities[entityName].GetComponent<MeshRenderer>().materials;
    }

    /// <summary>
    /// An entity has a blank material of its own name, an outline that is off, a collider,
    /// bounding box, interactable (touch receiver first, then focus) and animator, all off.
    /// </summary>
    private void AddEntity(string entityName, bool shown)
    {
        GameObject entity = new GameObject(entityName);
        entity.AddComponent<EntityItem>();
        entity.AddComponent<MeshRenderer>().materials = new[] { new Material { name = entityName } };
        Interactable interactable = entity.AddComponent<Interactable>();
        interactable.InteractableEvents.Add(new InteractableEvent { Receiver = new InteractableOnTouchReceiver() });
        interactable.InteractableEvents.Add(new InteractableEvent { Receiver = new InteractableOnFocusReceiver() });
        MeshOutline outline = entity.AddComponent<MeshOutline>();
        outline.OutlineMaterial = outlineMaterial;
        foreach (Behaviour behaviour in new Behaviour[] { outline, interactable, entity.AddComponent<BoxCollider>(), entity.AddComponent<BoundingBox>(), entity.AddComponent<Animator>() })
        {
            behaviour.enabled = false;
        }
        entity.SetActive(shown);
        entities.Add(entityName, entity);
    }
}

/*
 * Drives a training scene for several typical accident cases. At setup it records default
 * materials and gate rotations from the supplied TypicalAccidentData, and the listener methods
 * then show the fault phenomenon, play narration audio and lead the user through parts that can be
 * clicked or touched. Each accident's steps chain through callbacks. A FaultHandlingMethods method
 * arms an entity and hooks its click and touch events, and the handler unhooks them and starts a
 * named task or a DOTween tween. The completion callback then arms the next step or reveals result
 * entities. In InKind mode, device entities are reparented under Clone, and while the frame is
 * hidden the active part is cut down to one material; currentOperationEntity and the saved
 * material, parent and rotation dictionaries carry this state. Each AccidentNRevert unhooks its
 * listeners, deletes its named tasks, releases its display group, restores materials, parents and
 * gate rotations, and clears any pass flags it has.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

/// <summary>
/// The unmarked private methods are reached only from inside this class, through direct calls,
/// Interactable listeners, task delegates and tween callbacks.
/// </summary>
public class TypicalAccidentOperationSceneComponent : SceneComponent
{
    /// <summary>
    /// 透明材质
    /// </summary>
    public Material transparentMaterial;

    /// <summary>
    /// Read from tx15-5's renderer each time Accident1FaultHandlingMethods1 runs. It is put on
    /// tx15-1, tx15-2 and tx15-4 when the reverse pass of accident 1 finishes its first turn.
    /// </summary>
    private Material noMoveMat;

    /// <summary>
    /// Read from tx15-1 in Accident1FaultHandlingMethods1 and written back to tx15-1, tx15-2 and
    /// tx15-4 by Accident1Revert. On the reverse pass it is read again before noMoveMat is applied,
    /// so it still holds tx15-1's earlier material.
    /// </summary>
    private Material moveMat;

    /// <summary>
    /// 异常现象的实体默认材质字典
    /// </summary>
    public Dictionary<string, List<Material>> abnormalPhenomenonEntityDefaultMaterialDic = new Dictionary<string, List<Material>>();

    /// <summary>
    /// 典型事故的数据
    /// </summary>
    public TypicalAccidentData typicalAccidentData = new TypicalAccidentData();

    /// <summary>
    /// 设备实体默认父对象
    /// </summary>
    private Dictionary<string, Transform> deviceEntityDefaultParentDic = new Dictionary<string, Transform>();

    /// <summary>
    /// 设备实体默认旋转
    /// </summary>
    private Dictionary<string, Vector3> deviceEntityDefaultLocalRotationDic = new Dictionary<string, Vector3>();

    /// <summary>
    /// 用于线下操作的实体(通常布置在模型里面)
    /// </summary>
    [SerializeField] private List<string> operationEntity = new List<string>();

    /// <summary>
    /// 当前线下操作的实体(用于隐藏模型)
    /// </summary>
    [SerializeField] private List<string> currentOperationEntity = new List<string>();

    /// <summary>
    /// 当前线下操作的实体材质(用于临时还原)
    /// </summary>
    private Dictionary<string, Material[]> currentOperationEntityMaterialTemp = new Dictionary<string, Material[]>();

    /// <summary>
    /// 是否显示了速显框
    /// </summary>
    [SerializeField] private bool isShowFrame = true;

    /// <summary>
    /// 闸门字典
    /// </summary>
    private Dictionary<string, Vector3> gateDic = new Dictionary<string, Vector3>();

    /// <summary>
    /// 事故1 是否是第一步
    /// </summary>
    private bool accident1IsFirst = true;

    /// <summary>
    /// 事故3 是否是第一步
    /// </summary>
    private bool accident3IsFirst = true;

    public override void StartComponent()
    {
    }

    public override void EndComponent()
    {
    }

    /// <summary>
    /// 场景初始化
    /// </summary>
    [AddListenerEvent]
    void Init(TypicalAccidentData typicalAccidentData)
    {
        // Fields are copied one by one into the component's own data object rather than replacing
        // it. gateList still shares the caller's list.
        this.typicalAccidentData.frameEntityName = typicalAccidentData.frameEntityName;
        this.typicalAccidentData.abnormalPhenomenonAudioName = typicalAccidentData.abnormalPhenomenonAudioName;
        this.typicalAccidentData.abnormalPhenomenonEntityName = typicalAccidentData.abnormalPhenomenonEntityName;
        this.typicalAccidentData.abnormalPhenomenonEffectEntityName = typicalAccidentData.abnormalPhenomenonEffectEntityName;
        this.typicalAccidentData.faultCauseAnalysisAudioName = typicalAccidentData.faultCauseAnalysisAudioName;
        this.typicalAccidentData.faultHandlingMethodsAudioName = typicalAccidentData.faultHandlingMethodsAudioName;
        this.typicalAccidentData.gateList = typicalAccidentData.gateList;

        //实体材质字典
        abnormalPhenomenonEntityDefaultMaterialDic.Clear();
        // Snapshots every sub-material of each abnormal entity so SwitchDefaultMaterial can undo
        // SwitchTransparentMaterial. Dictionary.Add throws if a name appears twice in the list.
        for (int entityIndex = 0; entityIndex < typicalAccidentData.abnormalPhenomenonEntityName.Count; entityIndex++)
        {
            List<Material> defaultMaterial = new List<Material>(GetEntity<MeshRenderer>(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex]).materials);
            abnormalPhenomenonEntityDefaultMaterialDic.Add(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex], defaultMaterial);
        }

        //闸门字典
        gateDic.Clear();
        // Records each gate's current local rotation before GateStart overwrites it. GateDefault
        // later restores these values, so this loop must run first; a repeated gate name makes Add
        // throw.
        for (int gateIndex = 0; gateIndex < typicalAccidentData.gateList.Count; gateIndex++)
        {
            gateDic.Add(typicalAccidentData.gateList[gateIndex].entityName, GetEntity<Transform>(typicalAccidentData.gateList[gateIndex].entityName).localEulerAngles);
        }

        GateStart();
    }

    [AddListenerEvent]
    private void ShowFrame()
    {
        // Returns early when the frame is already shown, so a repeated show event changes nothing.
        if (isShowFrame)
        {
            return;
        }

        // Offline mode toggles only the frame entities. InKind also shows three fixed SX_ entities
        // and the abnormal and operation entities, then restores and shows the current operation
        // entity. None does nothing, and any other value throws.
        OperationModel operationModel = ListenerFrameComponent.Instance.modelSelect.GetOperationModel();
        switch (operationModel)
        {
            case OperationModel.Offline:
                for (int index = 0; index < typicalAccidentData.frameEntityName.Count; index++)
                {
                    DisplayEntity(true, typicalAccidentData.frameEntityName[index]);
                }
                break;
            case OperationModel.InKind:
                DisplayEntity(true, "SX_changf", "SX_czdn", "SX_ltsx");
                for (int index = 0; index < typicalAccidentData.frameEntityName.Count; index++)
                {
                    DisplayEntity(true, typicalAccidentData.frameEntityName[index]);
                }
                for (int index = 0; index < typicalAccidentData.abnormalPhenomenonEntityName.Count; index++)
                {
                    DisplayEntity(true, typicalAccidentData.abnormalPhenomenonEntityName[index]);
                }
                for (int index = 0; index < operationEntity.Count; index++)
                {
                    DisplayEntity(true, operationEntity[index]);
                }
                InKindCancelHideMesh(true);
                break;
            case OperationModel.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // The flag is set after InKindCancelHideMesh runs, because that method only acts while the
        // frame is hidden.
        isShowFrame = true;
    }

    [AddListenerEvent]
    private void HideFrame()
    {
        if (!isShowFrame)
        {
            return;
        }
        // The flag is cleared before the switch because InKindHideMesh at the end acts only when
        // isShowFrame is false.
        isShowFrame = false;

        OperationModel operationModel = ListenerFrameComponent.Instance.modelSelect.GetOperationModel();
        switch (operationModel)
        {
            case OperationModel.Offline:
                for (int index = 0; index < typicalAccidentData.frameEntityName.Count; index++)
                {
                    DisplayEntity(false, typicalAccidentData.frameEntityName[index]);
                }
                break;
            case OperationModel.InKind:
                // Mirrors the InKind branch of ShowFrame. After everything is hidden,
                // InKindHideMesh shows only the current operation entities again, each cut down to
                // its outline-matching material.
                DisplayEntity(false, "SX_changf", "SX_czdn", "SX_ltsx");
                for (int index = 0; index < typicalAccidentData.frameEntityName.Count; index++)
                {
                    DisplayEntity(false, typicalAccidentData.frameEntityName[index]);
                }
                for (int index = 0; index < typicalAccidentData.abnormalPhenomenonEntityName.Count; index++)
                {
                    DisplayEntity(false, typicalAccidentData.abnormalPhenomenonEntityName[index]);
                }
                for (int index = 0; index < operationEntity.Count; index++)
                {
                    DisplayEntity(false, operationEntity[index]);
                }
                InKindHideMesh();
                break;
            case OperationModel.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    [AddListenerEvent]
    private void InKindInit()
    {
        // Each abnormal entity's parent and local rotation are saved before it is moved under
        // Clone, so InKindRecovery can put it back. Add throws if a name is already saved in
        // either dictionary; InKindRecovery empties both.
        deviceEntityDefaultParentDic.Clear();
        for (int entityIndex = 0; entityIndex < typicalAccidentData.abnormalPhenomenonEntityName.Count; entityIndex++)
        {
            deviceEntityDefaultParentDic.Add(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex], GetEntity<Transform>(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex]).parent);
            deviceEntityDefaultLocalRotationDic.Add(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex], GetEntity<Transform>(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex]).localEulerAngles);
            // Assigning parent keeps the world pose, so the local rotation under Clone changes;
            // that is why it was saved above. Position is not recorded.
            GetEntity<Transform>(typicalAccidentData.abnormalPhenomenonEntityName[entityIndex]).parent = GetEntity<Transform>("Clone");
        }
    }

    [AddListenerEvent]
    private void InKindInit(List<string> operationEntity)
    {
        // Replaces the serialized operation list, which ShowFrame and HideFrame also use. The
        // dictionaries are not cleared here, so entries from the other overload stay, and a name
        // present in both lists makes Add throw.
        this.operationEntity = operationEntity;
        for (int entityIndex = 0; entityIndex < operationEntity.Count; entityIndex++)
        {
            deviceEntityDefaultParentDic.Add(operationEntity[entityIndex], GetEntity<Transform>(operationEntity[entityIndex]).parent);
            deviceEntityDefaultLocalRotationDic.Add(operationEntity[entityIndex], GetEntity<Transform>(operationEntity[entityIndex]).localEulerAngles);
            GetEntity<Transform>(operationEntity[entityIndex]).SetParent(GetEntity<Transform>("Clone"));
        }
    }
    
    [AddListenerEvent]
    private void InKindRecovery()
    {
        // Reparenting first and then setting localEulerAngles restores the saved local rotation
        // under the original parent. SetParent keeps the world position.
        foreach (KeyValuePair<string, Transform> pair in deviceEntityDefaultParentDic)
        {
            GetEntity<Transform>(pair.Key).SetParent(pair.Value);
            GetEntity<Transform>(pair.Key).localEulerAngles = deviceEntityDefaultLocalRotationDic[pair.Key];
        }

        // Turns off the outline of whatever step was active when recovery ran. The list itself is
        // left as it is.
        for (int index = 0; index < currentOperationEntity.Count; index++)
        {
            GetEntity<MeshOutline>(currentOperationEntity[index]).enabled = false;
        }

        deviceEntityDefaultParentDic.Clear();
        deviceEntityDefaultLocalRotationDic.Clear();
    }

    [AddListenerEvent]
    private void SwitchTransparentMaterial()
    {
        foreach (KeyValuePair<string, List<Material>> pair in abnormalPhenomenonEntityDefaultMaterialDic)
        {
            // Every sub-material slot is replaced by one transparent material, so a renderer with
            // three sub-meshes ends up with a one-element array. SwitchDefaultMaterial puts the
            // saved list back.
            GetEntity<MeshRenderer>(pair.Key).materials = new[] { transparentMaterial };
        }
    }

    [AddListenerEvent]
    private void ShowAbnormalPhenomenon()
    {
        PlayAbnormalPhenomenonAudio();
        SwitchTransparentMaterial();
        ShowAbnormalPhenomenonEffect();
    }

    [AddListenerEvent]
    private void SwitchDefaultMaterial()
    {
        foreach (KeyValuePair<string, List<Material>> pair in abnormalPhenomenonEntityDefaultMaterialDic)
        {
            // ToArray builds a new array from the list saved in Init, so repeated switches restore
            // the same materials each time.
            GetEntity<MeshRenderer>(pair.Key).materials = pair.Value.ToArray();
        }
    }

    [AddListenerEvent]
    private void ShowAbnormalPhenomenonEffect()
    {
        for (int index = 0; index < typicalAccidentData.abnormalPhenomenonEffectEntityName.Count; index++)
        {
            DisplayEntity(true, typicalAccidentData.abnormalPhenomenonEffectEntityName[index]);
        }
    }

    [AddListenerEvent]
    private void HideAbnormalPhenomenonEffect()
    {
        for (int index = 0; index < typicalAccidentData.abnormalPhenomenonEffectEntityName.Count; index++)
        {
            DisplayEntity(false, typicalAccidentData.abnormalPhenomenonEffectEntityName[index]);
        }
    }

    [AddListenerEvent]
    private void PlayAbnormalPhenomenonAudio()
    {
        // The three Play methods send the clip names supplied to Init to AudioFrameComponent's
        // effect audio.
        AudioFrameComponent.Instance.PlayEffectAudio(typicalAccidentData.abnormalPhenomenonAudioName);
    }

    [AddListenerEvent]
    private void ShowFaultCauseAnalysis()
    {
        PlayFaultCauseAnalysisAudio();
    }

    [AddListenerEvent]
    private void PlayFaultCauseAnalysisAudio()
    {
        AudioFrameComponent.Instance.PlayEffectAudio(typicalAccidentData.faultCauseAnalysisAudioName);
    }

    [AddListenerEvent]
    private void ShowFaultHandlingMethods()
    {
        PlayFaultHandlingMethodsAudio();
    }

    [AddListenerEvent]
    private void PlayFaultHandlingMethodsAudio()
    {
        AudioFrameComponent.Instance.PlayEffectAudio(typicalAccidentData.faultHandlingMethodsAudioName);
    }

    [AddListenerEvent]
    private void InKindHideMesh()
    {
        // Acts only in InKind mode while the frame is hidden. Otherwise the operation entity keeps
        // its full materials.
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind && !isShowFrame)
        {
            // Cleared first so the saved arrays belong only to the current step's entities.
            currentOperationEntityMaterialTemp.Clear();
            for (int targetIndex = 0; targetIndex < currentOperationEntity.Count; targetIndex++)
            {
                // The entity is made visible even though HideFrame hid it, so it remains the one
                // part on view.
                DisplayEntity(true, currentOperationEntity[targetIndex]);
                Material[] materials = GetEntity<MeshRenderer>(currentOperationEntity[targetIndex]).materials;
                currentOperationEntityMaterialTemp.Add(currentOperationEntity[targetIndex], materials);
                Material[] material = new Material[1];
                // The kept slot is the last material whose name contains the outline material's
                // name. With materials named Body and Body_Outline and an outline material named
                // Body_Outline, only the second is kept. If no name matches, the single slot stays
                // null.
                string materialName = GetEntity<MeshOutline>(currentOperationEntity[targetIndex]).OutlineMaterial.name;
                for (int index = 0; index < materials.Length; index++)
                {
                    if (materials[index].name.Contains(materialName))
                    {
                        material[0] = materials[index];
                    }
                }
                GetEntity<MeshRenderer>(currentOperationEntity[targetIndex]).materials = material;
            }
        }
    }

    [AddListenerEvent]
    private void InKindCancelHideMesh(bool showEntity = false)
    {
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind && !isShowFrame)
        {
            // Puts back the arrays saved by InKindHideMesh, then sets visibility from showEntity.
            // Step completions use the default false to hide the finished part again; ShowFrame
            // and Accident1Revert pass true.
            foreach (KeyValuePair<string, Material[]> pair in currentOperationEntityMaterialTemp)
            {
                GetEntity<MeshRenderer>(pair.Key).materials = pair.Value;
            }
            currentOperationEntityMaterialTemp.Clear();
            for (int targetIndex = 0; targetIndex < currentOperationEntity.Count; targetIndex++)
            {
                DisplayEntity(showEntity, currentOperationEntity[targetIndex]);
            }
        }
    }

    /// <summary>
    /// 闸门开始
    /// </summary>
    private void GateStart()
    {
        // Applies each gate's configured start rotation. The rotations it replaces were saved in
        // gateDic by Init.
        for (int index = 0; index < typicalAccidentData.gateList.Count; index++)
        {
            GetEntity<Transform>(typicalAccidentData.gateList[index].entityName).localEulerAngles = typicalAccidentData.gateList[index].rotate;
        }
    }

    /// <summary>
    /// 闸门默认
    /// </summary>
    private void GateDefault()
    {
        // Restores the rotations captured in Init. It is called at the end of every
        // AccidentNRevert.
        foreach (KeyValuePair<string, Vector3> pair in gateDic)
        {
            GetEntity<Transform>(pair.Key).localEulerAngles = pair.Value;
        }
    }

    #region Accident1

    [AddListenerEvent]
    private void Accident1FaultHandlingMethods1()
    {
        // Both materials are read before anything changes. On the reverse pass tx15-1 still has
        // its earlier material, because noMoveMat is applied only after that pass's first turn.
        moveMat = GetEntity<MeshRenderer>("tx15-1").material;
        noMoveMat = GetEntity<MeshRenderer>("tx15-5").material;

        // Starts the step list empty. Accident1FaultHandlingMethods2 adds to it without clearing
        // and relies on Accident1ProcessingCompleted1 having cleared it.
        currentOperationEntity.Clear();
        // The handling audio plays only on the forward pass. The reverse pass, started from the
        // last animation task, is silent.
        if (accident1IsFirst)
        {
            PlayFaultHandlingMethodsAudio();
        }
        DisplayEntity(true, "xfm_peij_21");
        // Arming a step means enabling the outline, collider, bounding box and Interactable, then
        // hooking both click and touch-start to the same handler.
        GetEntity<MeshOutline>("xfm_peij_21").enabled = true;
        GetEntity<BoxCollider>("xfm_peij_21").enabled = true;
        GetEntity<BoundingBox>("xfm_peij_21").enabled = true;
        GetEntity<Interactable>("xfm_peij_21").enabled = true;
        currentOperationEntity.Add("xfm_peij_21");
        InKindHideMesh();
        // The cast expects the first Interactable event's receiver to be an
        // InteractableOnTouchReceiver; any other type throws InvalidCastException.
        GetEntity<Interactable>("xfm_peij_21").OnClick.AddListener(Accident1RotateToTarget1);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("xfm_peij_21").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident1RotateToTarget1);
    }

    private void Accident1RotateToTarget1()
    {
        // Unhooking first means the handler runs once even if click and touch both fire.
        Accident1ButtonRemove1();
        // The step delegate adds one degree about X each time it runs: negative on the forward
        // pass, positive on the reverse pass. With the count of 90 passed here, that is a 90
        // degree turn out and later back.
        AddTask("事故1旋转到目标位置1", 0.01f, 90, null, Accident1ProcessingCompleted1, () =>
        {
            if (accident1IsFirst)
            {
                GetEntity<EntityItem>("xfm_peij_21").transform.localEulerAngles += new Vector3(-1, 0, 0);
            }
            else
            {
                GetEntity<EntityItem>("xfm_peij_21").transform.localEulerAngles += new Vector3(1, 0, 0);

            }
        });
    }

    private void Accident1ButtonRemove1()
    {
        GetEntity<BoxCollider>("xfm_peij_21").enabled = false;
        GetEntity<BoundingBox>("xfm_peij_21").enabled = false;
        GetEntity<Interactable>("xfm_peij_21").enabled = false;
        GetEntity<Interactable>("xfm_peij_21").OnClick.RemoveListener(Accident1RotateToTarget1);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("xfm_peij_21").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident1RotateToTarget1);
    }
    
    private void Accident1ProcessingCompleted1()
    {
        // Restores the part's materials and hides it again before the step list is emptied, since
        // InKindCancelHideMesh walks that list.
        InKindCancelHideMesh();
        currentOperationEntity.Clear();
        GetEntity<MeshOutline>("xfm_peij_21").enabled = false;
        // On the reverse pass, the first turn also hides tx2-3 and tx15-3 and swaps tx15-1, tx15-2
        // and tx15-4 to noMoveMat.
        if (!accident1IsFirst)
        {
            DisplayEntity(false, "tx2-3", "tx15-3");
            GetEntity<MeshRenderer>("tx15-1").material = noMoveMat;
            GetEntity<MeshRenderer>("tx15-2").material = noMoveMat;
            GetEntity<MeshRenderer>("tx15-4").material = noMoveMat;
        }
        Accident1FaultHandlingMethods2();
    }

    private void Accident1FaultHandlingMethods2()
    {  
        // Second step of accident 1, used on both passes. Its turn direction again follows
        // accident1IsFirst.
        DisplayEntity(true, "xfm_peij_30");
        GetEntity<MeshOutline>("xfm_peij_30").enabled = true;
        GetEntity<BoxCollider>("xfm_peij_30").enabled = true;
        GetEntity<BoundingBox>("xfm_peij_30").enabled = true;
        GetEntity<Interactable>("xfm_peij_30").enabled = true;
        currentOperationEntity.Add("xfm_peij_30");
        InKindHideMesh();
        GetEntity<Interactable>("xfm_peij_30").OnClick.AddListener(Accident1RotateToTarget2);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("xfm_peij_30").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident1RotateToTarget2);
    }

    private void Accident1RotateToTarget2()
    {
        Accident1ButtonRemove2();
        // Same pattern as the first turn, but about Z: 90 runs of one degree, negative on the
        // forward pass and positive on the reverse pass.
        AddTask("事故1旋转到目标位置2", 0.01f, 90, null, Accident1ProcessingCompleted2, () =>
        {
            if (accident1IsFirst)
            {
                GetEntity<EntityItem>("xfm_peij_30").transform.localEulerAngles += new Vector3(0, 0, -1);
            }
            else
            {
                GetEntity<EntityItem>("xfm_peij_30").transform.localEulerAngles += new Vector3(0, 0, 1);

            }
        });
    }
    
    private void Accident1ButtonRemove2()
    {
        GetEntity<BoxCollider>("xfm_peij_30").enabled = false;
        GetEntity<BoundingBox>("xfm_peij_30").enabled = false;
        GetEntity<Interactable>("xfm_peij_30").enabled = false;
        GetEntity<Interactable>("xfm_peij_30").OnClick.RemoveListener(Accident1RotateToTarget2);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("xfm_peij_30").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident1RotateToTarget2);
    }

    private void Accident1ProcessingCompleted2()
    {
        InKindCancelHideMesh();
        currentOperationEntity.Clear();
        GetEntity<MeshOutline>("xfm_peij_30").enabled = false;
        // The reverse pass ends here. Only the forward pass plays the animation and starts the
        // reverse pass.
        if (!accident1IsFirst)
        {
            return;
        }
        // Entities shown under the 事故1动画 name are the ones Accident1Revert releases through
        // EntityReleaseProcess.
        DisplayEntity("事故1动画", true, "tx2-2", "tx15-3");
        GetEntity<Animator>("tx2-2").enabled = true;
        // Single-count tasks with second arguments of 0.5, 2.5, 4.5, 7.5 and 8.5 reveal tx15-1,
        // tx15-5, tx15-2 with tx15-4, and tx2-3 in turn. The last one sets accident1IsFirst to
        // false and re-enters step one for the reverse pass.
        AddTask("事故1动画1", 0.5f, 1, null, null, () =>
        {
            DisplayEntity("事故1动画", true, "tx15-1");
        });
        AddTask("事故1动画2", 2.5f, 1, null, null, () =>
        {
            DisplayEntity("事故1动画", true, "tx15-5");
        });
        AddTask("事故1动画3", 4.5f, 1, null, null, () =>
        {
            DisplayEntity("事故1动画", true, "tx15-2", "tx15-4");
        });
        AddTask("事故1动画4", 7.5f, 1, null, null, () =>
        {
            DisplayEntity("事故1动画", true, "tx2-3");
        });
        AddTask("事故1动画5", 8.5f, 1, null, null, () =>
        {
            accident1IsFirst = false;
            Accident1FaultHandlingMethods1();
        });
    }

    [AddListenerEvent]
    private void Accident1Revert()
    {
        // Poses and flags are reset first, then listeners, materials and effects. Next come the
        // display group and every accident 1 task by name, and last the parents, hidden meshes and
        // gate rotations.
        accident1IsFirst = true;
        GetEntity<Animator>("tx2-2").enabled = false;
        // Hard-coded start poses of the two accident 1 parts.
        GetEntity<EntityItem>("xfm_peij_21").transform.localEulerAngles = new Vector3(90f, -90, 0f);
        GetEntity<EntityItem>("xfm_peij_30").transform.localEulerAngles = new Vector3(0f, -90, 90f);
        GetEntity<MeshRenderer>("tx15-1").material = moveMat;
        GetEntity<MeshRenderer>("tx15-2").material = moveMat;
        GetEntity<MeshRenderer>("tx15-4").material = moveMat;
        Accident1ButtonRemove1();
        Accident1ButtonRemove2();
        SwitchDefaultMaterial();
        HideAbnormalPhenomenonEffect();
        EntityReleaseProcess("事故1动画");
        DeleteTask("事故1旋转到目标位置1");
        DeleteTask("事故1旋转到目标位置2");
        DeleteTask("事故1动画1");
        DeleteTask("事故1动画2");
        DeleteTask("事故1动画3");
        DeleteTask("事故1动画4");
        DeleteTask("事故1动画5");
        // InKindRecovery runs while currentOperationEntity still lists the active step, so its
        // outline is switched off. InKindCancelHideMesh(true) then restores and shows that part
        // before the list is cleared.
        InKindRecovery();
        InKindCancelHideMesh(true);
        currentOperationEntity.Clear();
        GateDefault();
    }

    #endregion

    #region Accident2

    /// <summary>
    /// 事故2的故障现象与处置方法_第二步.阀门安装到位
    /// </summary>
    [AddListenerEvent]
    private void Accident2FaultHandlingMethods()
    {
        // Accident 2 has a single pass, so the handling audio plays every time this runs.
        PlayFaultHandlingMethodsAudio();
        DisplayEntity(true, "xfm_peij_24");
        GetEntity<MeshOutline>("xfm_peij_24").enabled = true;
        GetEntity<BoxCollider>("xfm_peij_24").enabled = true;
        GetEntity<BoundingBox>("xfm_peij_24").enabled = true;
        GetEntity<Interactable>("xfm_peij_24").enabled = true;
        GetEntity<Interactable>("xfm_peij_24").OnClick.AddListener(Accident2RotateToTarget);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("xfm_peij_24").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident2RotateToTarget);
        currentOperationEntity.Clear();
        currentOperationEntity.Add("xfm_peij_24");
        InKindHideMesh();
    }

    private void Accident2ButtonRemove()
    {
        GetEntity<BoxCollider>("xfm_peij_24").enabled = false;
        GetEntity<BoundingBox>("xfm_peij_24").enabled = false;
        GetEntity<Interactable>("xfm_peij_24").enabled = false;
        GetEntity<Interactable>("xfm_peij_24").OnClick.RemoveListener(Accident2RotateToTarget);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("xfm_peij_24").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident2RotateToTarget);
    }

    private void Accident2RotateToTarget()
    {
        Accident2ButtonRemove();
        // Each run of the step delegate adds 10 degrees about Z; with the count of 72 that makes
        // 720 degrees, two full turns. The start delegate is empty.
        AddTask("事故2旋转到目标位置", 0.01f, 72, () =>
        {
        }, Accident2ProcessingCompleted, () =>
            {
                GetEntity<EntityItem>("xfm_peij_24").transform.localEulerAngles += new Vector3(0, 0, 10);
            });
    }
    
    private void Accident2ProcessingCompleted()
    {
        InKindCancelHideMesh();
        currentOperationEntity.Clear();
        GetEntity<MeshOutline>("xfm_peij_24").enabled = false;
        // The finished turn hides in, qizhi (7) and qiwan (6), then reveals the 事故2 group in two
        // timed steps.
        DisplayEntity(false, "in", "qizhi (7)", "qiwan (6)");
        AddTask("事故2动画1", 0.5f, 1, null, null, () =>
        {
            DisplayEntity("事故2", true, "tx12-2", "qizhi (10)");
        });
        AddTask("事故2动画2", 1.5f, 1, null, null, () =>
        {
            DisplayEntity("事故2", true, "zhiguan (23)", "zhiguan (24)", "zhiguan (29)", "zhiguan (31)", "zhiguan (32)", "zhiguan (33)", "zhiguan (34)", "zhiguan (35)", "zhiguan (36)", "wantou (35)", "wantou (20)", "wantou (21)", "wantou (22)", "wantou (23)", "tx13", "tx4-2");
        });
    }

    [AddListenerEvent]
    private void Accident2Revert()
    {
        // Accident2 has no first-pass flag, so resetting the rotation, stopping the turn and
        // removing the listeners is enough to allow a rerun.
        GetEntity<EntityItem>("xfm_peij_24").transform.localEulerAngles = Vector3.zero;
        // 事故2 is the group name used by the reveals in Accident2ProcessingCompleted.
        EntityReleaseProcess("事故2");
        Accident2ButtonRemove();
        HideAbnormalPhenomenonEffect();
        SwitchDefaultMaterial();
        DeleteTask("事故2旋转到目标位置");
        DeleteTask("事故2动画1");
        DeleteTask("事故2动画2");
        InKindRecovery();
        GateDefault();
    }

    #endregion

    #region Accident3

    [AddListenerEvent]
    private void Accident3FaultHandlingMethods()
    {
        // Audio plays only on the forward pass. Accident3RotateToTarget2 sets accident3IsFirst to
        // false and calls this method again for the reverse turn.
        if (accident3IsFirst)
        {
            PlayFaultHandlingMethodsAudio();
        }
        DisplayEntity(true, "zhafa_pj_8");
        GetEntity<MeshOutline>("zhafa_pj_8").enabled = true;
        GetEntity<BoxCollider>("zhafa_pj_8").enabled = true;
        GetEntity<BoundingBox>("zhafa_pj_8").enabled = true;
        GetEntity<Interactable>("zhafa_pj_8").enabled = true;
        GetEntity<Interactable>("zhafa_pj_8").OnClick.AddListener(Accident3RotateToTarget);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("zhafa_pj_8").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident3RotateToTarget);
        currentOperationEntity.Clear();
        currentOperationEntity.Add("zhafa_pj_8");
        InKindHideMesh();
    }
    
    private void Accident3ButtonRemove()
    {
        GetEntity<BoxCollider>("zhafa_pj_8").enabled = false;
        GetEntity<BoundingBox>("zhafa_pj_8").enabled = false;
        GetEntity<Interactable>("zhafa_pj_8").enabled = false;
        GetEntity<Interactable>("zhafa_pj_8").OnClick.RemoveListener(Accident3RotateToTarget);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("zhafa_pj_8").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident3RotateToTarget);
    }

    private void Accident3RotateToTarget()
    {
        Accident3ButtonRemove();

        if (accident3IsFirst)
        {
            // With FastBeyond360, DOTween takes the -720 on X as two full turns over 3 seconds
            // rather than reducing it to an equal angle. The reverse pass targets +720, turning
            // the other way.
            GetEntity<EntityItem>("zhafa_pj_8").transform.DOLocalRotate(new Vector3(-720, 0, 90), 3, RotateMode.FastBeyond360).OnComplete(Accident3ProcessingCompleted);
        }
        else
        {
            GetEntity<EntityItem>("zhafa_pj_8").transform.DOLocalRotate(new Vector3(720, 0, 90), 3, RotateMode.FastBeyond360).OnComplete(Accident3ProcessingCompleted);
        }
    }

    private void Accident3ProcessingCompleted()
    {
        InKindCancelHideMesh();
        currentOperationEntity.Clear();
        GetEntity<MeshOutline>("zhafa_pj_8").enabled = false;

        // The forward pass moves on to the mangban step. The reverse pass shows qizhi (5), then
        // reveals the rest of the Accident3 group through two timed tasks.
        if (accident3IsFirst)
        {
            Accident3FaultHandlingMethods2();
        }
        else
        {
            DisplayEntity("Accident3", true, "qizhi (5)");
            AddTask("事故3动画1", 0.5f, 1, null, null, () => {
                DisplayEntity("Accident3", true, "tx16-1", "tx12-2");
            });
            AddTask("事故3动画2", 1f, 1, null, null, () => {
                DisplayEntity("Accident3", true, "out", "qizhi (6)", "qiwan (5)");
            });
        }
    }

    /// <summary>
    /// 事故3的故障现象与处置方法_第二步.拧活动扳
    /// </summary>
    private void Accident3FaultHandlingMethods2()
    {
        DisplayEntity(true, "mangban");
        GetEntity<MeshOutline>("mangban").enabled = true;
        GetEntity<BoxCollider>("mangban").enabled = true;
        GetEntity<BoundingBox>("mangban").enabled = true;
        GetEntity<Interactable>("mangban").enabled = true;
        GetEntity<Interactable>("mangban").OnClick.AddListener(Accident3RotateToTarget2);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("mangban").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident3RotateToTarget2);
        currentOperationEntity.Clear();
        currentOperationEntity.Add("mangban");
        InKindHideMesh();
    }

    private void Accident3RotateToTarget2()
    {
        Accident3ButtonRemove2();
        // The target local Y depends on the operation mode; any mode other than InKind, None
        // included, takes the offline value.
        float y = 0f;
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind)
        {
            y = 0.5418707f;//实物模式下的y轴坐标
        }
        else
        {
            y = 1.8273f;//线下模型下的y轴坐标
        }

        // When the one-second move ends, the plate is hidden under the Accident3 group, the flag
        // flips, and step one is armed again for the reverse turn.
        GetEntity<Transform>("mangban").DOLocalMoveY(y, 1).OnComplete(() => {
            DisplayEntity("Accident3", false, "mangban");
            accident3IsFirst = false;
            Accident3FaultHandlingMethods();
        });
    }

    private void Accident3ButtonRemove2()
    {
        // Unlike the other remove methods, this one also turns the outline off.
        GetEntity<MeshOutline>("mangban").enabled = false;
        GetEntity<BoxCollider>("mangban").enabled = false;
        GetEntity<BoundingBox>("mangban").enabled = false;
        GetEntity<Interactable>("mangban").enabled = false;
        GetEntity<Interactable>("mangban").OnClick.RemoveListener(Accident3RotateToTarget2);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("mangban").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident3RotateToTarget2);
    }

    [AddListenerEvent]
    private void Accident3Revert()
    {
        accident3IsFirst = true;
        // The valve returns to a fixed start pose. The plate's start position differs between
        // Offline and the other modes.
        GetEntity<EntityItem>("zhafa_pj_8").transform.localEulerAngles = new Vector3(0f, 0f, 90);
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.Offline)
        {
            GetEntity<EntityItem>("mangban").transform.localPosition = new Vector3(3.0161f, 1.7223f, 2.8249f);
        }
        else
        {
            GetEntity<EntityItem>("mangban").transform.localPosition = new Vector3(0.2721809f,0.4368708f,1.335466f);
        }
        EntityReleaseProcess("Accident3");
        Accident3ButtonRemove();
        Accident3ButtonRemove2();
        SwitchDefaultMaterial();
        HideAbnormalPhenomenonEffect();
        // Killing the tweens stops an unfinished turn or move. DOKill without completing does not
        // fire OnComplete, so neither callback moves the flow on after the reset.
        GetEntity<EntityItem>("zhafa_pj_8").transform.DOKill();
        GetEntity<Transform>("mangban").DOKill();
        DeleteTask("事故3动画1");
        DeleteTask("事故3动画2");
        InKindRecovery();
        GateDefault();
    }

    #endregion
    
    #region Accident4

    /// <summary>
    /// 事故4的故障现象与处置方法_第一步.让右侧（进口）缝隙闸门垂直于中线方向向左平移一段距离
    /// </summary>
    [AddListenerEvent]
    private void Accident4FaultHandlingMethods()
    {
        // Two valves are armed at once and can be turned in either order. zhafa_pj_8 2 is armed
        // only after both turns have started.
        PlayFaultHandlingMethodsAudio();
        GetEntity<MeshOutline>("qiufa_pj_7").enabled = true;
        GetEntity<BoxCollider>("qiufa_pj_7").enabled = true;
        GetEntity<BoundingBox>("qiufa_pj_7").enabled = true;
        GetEntity<Interactable>("qiufa_pj_7").enabled = true;
        GetEntity<Interactable>("qiufa_pj_7").OnClick.AddListener(Accident4RotateToTarget1);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("qiufa_pj_7").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident4RotateToTarget1);
        GetEntity<MeshOutline>("qiufa_pj_7 1").enabled = true;
        GetEntity<BoxCollider>("qiufa_pj_7 1").enabled = true;
        GetEntity<BoundingBox>("qiufa_pj_7 1").enabled = true;
        GetEntity<Interactable>("qiufa_pj_7 1").enabled = true;
        GetEntity<Interactable>("qiufa_pj_7 1").OnClick.AddListener(Accident4RotateToTarget2);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("qiufa_pj_7 1").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident4RotateToTarget2);
        currentOperationEntity.Clear();
        currentOperationEntity.Add("qiufa_pj_7");
        currentOperationEntity.Add("qiufa_pj_7 1");
        InKindHideMesh();
    }

    private void Accident4ButtonRemove1()
    {
        GetEntity<BoxCollider>("qiufa_pj_7").enabled = false;
        GetEntity<BoundingBox>("qiufa_pj_7").enabled = false;
        GetEntity<Interactable>("qiufa_pj_7").enabled = false;
        GetEntity<Interactable>("qiufa_pj_7").OnClick.RemoveListener(Accident4RotateToTarget1);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("qiufa_pj_7").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident4RotateToTarget1);
    }

    private void Accident4ButtonRemove2()
    {
        GetEntity<BoxCollider>("qiufa_pj_7 1").enabled = false;
        GetEntity<BoundingBox>("qiufa_pj_7 1").enabled = false;
        GetEntity<Interactable>("qiufa_pj_7 1").enabled = false;
        GetEntity<Interactable>("qiufa_pj_7 1").OnClick.RemoveListener(Accident4RotateToTarget2);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("qiufa_pj_7 1").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident4RotateToTarget2);
    }

    /// <summary>
    /// Set when the first valve's turn starts, not when it ends. Accident4ProcessingCompleted
    /// checks both flags.
    /// </summary>
    private bool accident4Gate1 = false;
    private void Accident4RotateToTarget1()
    {
        Accident4ButtonRemove1();
        accident4Gate1 = true;
        // Each run turns the valve 2 degrees about Y, so 45 runs make 90 degrees. The second valve
        // turns the opposite way.
        AddTask("事故4旋转到目标位置1", 0.01f, 45, () => {
        }, Accident4ProcessingCompleted, () => {
            GetEntity<EntityItem>("qiufa_pj_7").transform.localEulerAngles += new Vector3(0, -2f, 0);
        });
    }

    private bool accident4Gate2 = false;
    private void Accident4RotateToTarget2()
    {
        Accident4ButtonRemove2();
        accident4Gate2 = true;
        AddTask("事故4旋转到目标位置2", 0.01f, 45, () => {
        }, Accident4ProcessingCompleted, () => {
            GetEntity<EntityItem>("qiufa_pj_7 1").transform.localEulerAngles += new Vector3(0, 2f, 0);
        });
    }

    private void Accident4ProcessingCompleted()
    {
        // Both turns share this callback. A completion does nothing unless the other valve has
        // also been started.
        if (accident4Gate1 && accident4Gate2)
        {
            InKindCancelHideMesh();
            currentOperationEntity.Clear();
            GetEntity<MeshOutline>("qiufa_pj_7").enabled = false;
            GetEntity<MeshOutline>("qiufa_pj_7 1").enabled = false;
            GetEntity<MeshOutline>("zhafa_pj_8 2").enabled = true;
            GetEntity<BoxCollider>("zhafa_pj_8 2").enabled = true;
            GetEntity<BoundingBox>("zhafa_pj_8 2").enabled = true;
            GetEntity<Interactable>("zhafa_pj_8 2").enabled = true;
            GetEntity<Interactable>("zhafa_pj_8 2").OnClick.AddListener(Accident4RotateToTarget3);
            ((InteractableOnTouchReceiver)GetEntity<Interactable>("zhafa_pj_8 2").InteractableEvents[0].Receiver).OnTouchStart.AddListener(Accident4RotateToTarget3);
            currentOperationEntity.Add("zhafa_pj_8 2");
            InKindHideMesh();
        }
    }

    private void Accident4RotateToTarget3()
    {
        Accident4ButtonRemove3();
        // 72 runs of -10 degrees about Y give -720, two full turns. The pipe swap and effect tasks
        // below start together with the turn, not after it.
        AddTask("事故4旋转到目标位置3", 0.01f, 72, null, Accident4ProcessingCompleted2, () => {
            GetEntity<EntityItem>("zhafa_pj_8 2").transform.localEulerAngles += new Vector3(0, -10f, 0);
        });

        // zhiguan (52) to (54) and wantou (36) and (37) are hidden without a group name, while the
        // replacement pipes join the Accident4 group that Accident4Revert releases.
        DisplayEntity(false, "zhiguan (52)", "zhiguan (53)", "zhiguan (54)", "wantou (36)", "wantou (37)");
        DisplayEntity("Accident4", true, "zhiguan (37)", "zhiguan (38)", "zhiguan (51)", "wantou (24)", "wantou (25)");
        AddTask("事故4特效1", 0.2f, 1, null, null, () => {
            DisplayEntity("Accident4", true, "tx6");
        });
        AddTask("事故4特效2", 0.7f, 1, null, null, () => {
            DisplayEntity("Accident4", true, "tx4-4");
            DisplayEntity(false, "tx4-3");
        });
    }

    private void Accident4ButtonRemove3()
    {
        GetEntity<BoxCollider>("zhafa_pj_8 2").enabled = false;
        GetEntity<BoundingBox>("zhafa_pj_8 2").enabled = false;
        GetEntity<Interactable>("zhafa_pj_8 2").enabled = false;
        GetEntity<Interactable>("zhafa_pj_8 2").OnClick.RemoveListener(Accident4RotateToTarget3);
        ((InteractableOnTouchReceiver)GetEntity<Interactable>("zhafa_pj_8 2").InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(Accident4RotateToTarget3);
    }

    private void Accident4ProcessingCompleted2()
    {
        // Last step of accident 4: it restores and hides the valve, and arms no further step.
        InKindCancelHideMesh();
        currentOperationEntity.Clear();
        GetEntity<MeshOutline>("zhafa_pj_8 2").enabled = false;
    }

    [AddListenerEvent]
    private void Accident4Revert()
    {
        // Both flags must be cleared; otherwise, on the next run, Accident4ProcessingCompleted
        // would arm the third valve as soon as one valve finished.
        accident4Gate1 = false;
        accident4Gate2 = false;
        GetEntity<EntityItem>("zhafa_pj_8 2").transform.localEulerAngles = Vector3.zero;
        Accident4ButtonRemove1();
        Accident4ButtonRemove2();
        Accident4ButtonRemove3();
        SwitchDefaultMaterial();
        EntityReleaseProcess("Accident4");
        HideAbnormalPhenomenonEffect();
        DeleteTask("事故4旋转到目标位置1");
        DeleteTask("事故4旋转到目标位置2");
        DeleteTask("事故4旋转到目标位置3");
        DeleteTask("事故4特效1");
        DeleteTask("事故4特效2");
        InKindRecovery();
        GateDefault();
    }


    #endregion

}

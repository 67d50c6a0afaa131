using DltFramework;

/// <summary>
/// 模式选择: holds the mode chosen for the run, set by the selection or in the inspector, and
/// hands itself to ListenerFrameComponent so the scene components can ask for it.
/// </summary>
public class ModelSelectSceneComponent : SceneComponent
{
    public OperationModel operationModel;

    public override void StartComponent()
    {
        ListenerFrameComponent.Instance.modelSelect = this;
    }

    public override void EndComponent()
    {
        ListenerFrameComponent.Instance.modelSelect = null;
    }

    public OperationModel GetOperationModel()
    {
        return operationModel;
    }
}

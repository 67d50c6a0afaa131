/// <summary>
/// 操作模式: on the model (Offline), on the real equipment (InKind), or neither.
/// </summary>
public enum OperationModel
{
    Offline,
    InKind,
    None,
}

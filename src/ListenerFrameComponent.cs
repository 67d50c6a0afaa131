namespace DltFramework
{
    /// <summary>
    /// The project's part of ListenerFrameComponent.
    /// </summary>
    public partial class ListenerFrameComponent
    {
        /// <summary>
        /// 模式选择
        /// </summary>
        public ModelSelectSceneComponent modelSelect;
    }
}

namespace DalviTra
{
    /// <summary>
    /// 向演示程序询问的内容
    /// </summary>
    public enum WindowAskType
    {
        /// <summary>
        /// Kinds of question passed to WindowAskHelper.AskToDalviTraPresentation.
        /// </summary>
        PresentationIfOpened,
        PresentationProcessId
    }
}

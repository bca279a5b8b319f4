namespace DalviTra
{
    /// <summary>
    /// 确认弹窗的选择，确认按钮为 OK，也写作 Yes
    /// </summary>
    public enum ClickResult
    {
        OK,
        Yes = OK,
        Cancel
    }
}

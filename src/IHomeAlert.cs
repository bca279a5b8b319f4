namespace DalviTra
{
    /// <summary>
    /// 宿主显示在tab页上方的弹窗模型：IsShow 打开时显示，改变时调用 IsShowChangedEvent
    /// </summary>
    public interface IHomeAlert
    {
        bool IsShow { get; set; }

        IsShowChangedDelegate IsShowChangedEvent { get; set; }
    }
}

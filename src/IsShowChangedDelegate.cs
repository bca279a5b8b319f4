namespace DalviTra
{
    /// <summary>
    /// 弹窗显示状态改变时通知宿主
    /// </summary>
    public delegate void IsShowChangedDelegate();
}

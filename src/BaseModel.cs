using GalaSoft.MvvmLight;

namespace DalviTra
{
    /// <summary>
    /// 数据模型基类，绑定到界面的模型由它通知属性变化
    /// </summary>
    public class BaseModel : ObservableObject
    {
    }
}

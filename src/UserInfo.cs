/*
 * Each read of User builds a new UserModel from the current AppSettings values.
 */
namespace DalviTra
{
    /// <summary>
    /// 登录信息。登录服务不在本仓库中，这里是它的替身：用户取自设置文件
    /// </summary>
    public static class UserInfo
    {
        public static UserModel User
        {
            get { return new UserModel { user_id = AppSettings.UserId, real_name = AppSettings.UserName }; }
        }
    }
}

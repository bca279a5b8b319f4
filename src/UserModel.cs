/*
 * Plain data: the id and real name that UserInfo fills.
 */
namespace DalviTra
{
    /// <summary>
    /// 登录的用户
    /// </summary>
    public class UserModel
    {
        public int user_id { get; set; }

        public string real_name { get; set; }
    }
}

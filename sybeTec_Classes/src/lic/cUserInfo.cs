using System;

namespace sybeTec_Classes.lic
{
    /// <summary>Данные пользователя лицензии</summary>
    [Serializable]
    public class cUserInfo
    {
        public string Name { set; get; }
        public string Company { set; get; }
        public string Email { set; get; }
        public string Tel { set; get; }
    }
}

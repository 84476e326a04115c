using System;
using System.Collections;
using Assets.Plugins.Scripts.Login;
using Assets.Plugins.Scripts.Util;

namespace Assets.Plugins.Scripts.DownUpdate
{
    /// <summary>
    /// Asks the router (syscfg Router) for this agent's config before the game starts.
    /// </summary>
    public class RouterManager : Single<RouterManager>
    {
        /// <summary>
        /// Applies the answer's audit state, gm url and static resource address, then calls back. When
        /// every try fails, the alert offers a retry that asks again.
        /// </summary>
        public void GetRouterInfo(Action callBack)
        {
            UrlUtil.AsynGet(UrlUtil.GetUpdateUrl(), json =>
            {
                IDictionary fields = json;
                if (fields.Contains("auditing"))
                {
                    Main.AUDITING = int.Parse(json["auditing"].ToString());
                }
                if (fields.Contains("gmUrl"))
                {
                    SystemConfig.gmUrl = json["gmUrl"].ToString();
                }
                if (fields.Contains("resStaticAddr"))
                {
                    SystemConfig.resStaticAddr = json["resStaticAddr"].ToString();
                }
                callBack();
            }, () =>
            {
                SystemAlert.Instance.Show("连接服务器失败，请检查网络后重试", () => GetRouterInfo(callBack), "重试");
            });
        }
    }
}

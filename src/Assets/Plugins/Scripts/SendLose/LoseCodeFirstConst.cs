using System.Collections.Generic;

namespace Assets.Plugins.Scripts.SendLose {
    /// <summary>
    /// 首包错误码: the start steps that Main reports, each code with the step it stands for.
    /// </summary>
    public class LoseCodeFirstConst {
        public static Dictionary<string, string> loseConstDic = new Dictionary<string, string>();

        public static void InitLoseConst() {
            loseConstDic["10101"] = "资源打补丁提示";
            loseConstDic["10102"] = "删除旧版本资源开始";
            loseConstDic["10103"] = "删除旧版本资源成功";
            loseConstDic["10104"] = "删除旧版本资源失败";
            loseConstDic["10201"] = "检查更新开始";
            loseConstDic["10205"] = "检查更新失败";
            loseConstDic["10407"] = "加载主程序";
        }
    }
}

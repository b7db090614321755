/*
 * Scans the plugin folder beside the program for DLLs and creates each public, non-abstract
 * IWNTwitTab subclass once, only to read MenuName and Support, keeping the results in pluginfos.
 * Each instance is disposed right after it is read. It then turns on the useMenuPluginHash,
 * useMenuPluginUrl and useMenuPluginUser flags from the kinds found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NorsaTecIPlugin;

namespace NorsaTec
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// exe と同じ場所の plugin フォルダの DLL からプラグインタブを探し、行メニュー用の情報と種別ごとのフラグを作る
        /// </summary>
        private void loadPlugins()
        {
            List<PluginInfo> found = new List<PluginInfo>();
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugin");
            if (Directory.Exists(dir))
            {
                foreach (string path in Directory.GetFiles(dir, "*.dll"))
                {
                    try
                    {
                        // One try covers the whole DLL: a load error, or a type without a public
                        // parameterless constructor, skips that type and every type after it in
                        // the same file.
                        foreach (Type t in Assembly.LoadFrom(path).GetTypes())
                        {
                            if (!t.IsVisible || t.IsAbstract || !t.IsSubclassOf(typeof(IWNTwitTab)))
                            {
                                continue;
                            }
                            // メニュー名と種別を読むだけで、タブには追加しない
                            using (IWNTwitTab it = (IWNTwitTab)Activator.CreateInstance(t))
                            {
                                PluginInfo info = new PluginInfo();
                                info.Name = t.FullName;
                                info.MenuName = it.MenuName;
                                info.FilePath = path;
                                info.stype = it.Support;
                                found.Add(info);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // 読めないDLLは飛ばして起動を続ける
                        logWrite(ex);
                    }
                }
            }
            // With no folder or no plugins this is an empty array, never null.
            pluginfos = found.ToArray();

            // 行メニューと同じ判定で、その種別の項目を出すかを決める
            foreach (PluginInfo info in pluginfos)
            {
                // The flags are only ORed on, never cleared here. (stype | Hash) == Hash holds
                // only when stype has no bit outside Hash: for Hash, 1|1 = 1, so true; for Url,
                // 2|1 = 3, so false.
                useMenuPluginHash |= (info.stype | SupportType.Hash) == SupportType.Hash;
                useMenuPluginUrl |= (info.stype | SupportType.Url) == SupportType.Url;
                useMenuPluginUser |= (info.stype | SupportType.User) == SupportType.User;
            }
        }
    }
}

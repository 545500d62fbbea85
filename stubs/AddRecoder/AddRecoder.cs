// Small working replacement for the usage recorder AddRecoder.AddRecoder: Do() records one use of a
// tool (time, platform, tool) as a line in AddRecoder.log in the working folder.
using System;
using System.IO;

namespace AddRecoder
{
    public class AddRecoder
    {
        public string ToolsName { get; set; }
        public string PlatformName { get; set; }

        public void Do()
        {
            File.AppendAllText("AddRecoder.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + PlatformName + "\t" + ToolsName + Environment.NewLine);
        }
    }
}

/*
 * Registers a Revit external application that builds a photovoltaic-design ribbon tab when Revit
 * starts and deletes an add-in manifest file when Revit shuts down. OnStartup creates one tab with
 * five panels and adds push buttons and two split buttons to them. Each button names an assembly
 * path and a full class name that Revit loads when the button is clicked. Icons are read from a
 * fixed resource folder on disk. Two helper methods read a key/value XML config and a
 * slash-separated text line into public string fields, and no code shown here calls them.
 */
#region Namespaces

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Xml;
#endregion
namespace PridaLor
{
  [TransactionAttribute(TransactionMode.Manual)]
  [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.UsingCommandData)]
    class SydeTiaUI : IExternalApplication
    {


        /// <summary>
        /// Fixed location of the XML file that GetLocationPathConfig reads; it must have a root
        /// element named RevitTemp.
        /// </summary>
        public string ConfigPath = @"C:\ProgramData\Autodesk\Revit\Addins\ProjectManagerConfig.config";

        /// <summary>
        /// Both start empty and are filled only by GetLastUserCodeAndPassword, from the third and
        /// fourth slash-separated parts of a line.
        /// </summary>
        public string CanEnter = "";
        public string Verision = "";
        /// <summary>
        /// Path of the assembly running this code, so every button built with it loads its command
        /// class from this same DLL.
        /// </summary>
        string dllPath = Assembly.GetExecutingAssembly().Location;
        /// <summary>
        /// Separate assembly that holds only the sun-time command, used by the first button in the
        /// environment panel.
        /// </summary>
        string dllPath2 = @"C:\Program Files\LorlazaPlatform\光伏发电\LORLAZA.NewEnergy.Photovoltaic.TimeCalculation.dll";
        /// <summary>
        /// Root folder for button icons; each icon path is this folder plus a relative path under
        /// SepdBuliding\ICON.
        /// </summary>
        string GenDllPath = @"C:\Program Files\LorlazaPlatform\资源文件夹";
        /// <summary>
        /// Runs when the class is instantiated, before OnStartup, so if this file cannot be loaded
        /// the exception is thrown during construction and no ribbon is built.
        /// </summary>
        Assembly assmb2 = Assembly.LoadFrom(@"C:/Program Files/LorlazaPlatform/EPPlus.dll");
        

        /// <summary>
        /// Returns the value attribute of the first RevitTemp child whose key attribute contains
        /// Compare as a substring, or an empty string if none matches; for example Compare "2018"
        /// matches key "Temp2018".
        /// </summary>
        public string GetLocationPathConfig(string Compare)
        {
            string tempPath = string.Empty;
            // 创建一个新的XML文档
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            doc.XmlResolver = null;

            // 加载XML文档
            doc.Load(ConfigPath);

            // If the root is not named RevitTemp, xn is null and reading ChildNodes throws outside
            // the try below, so the exception reaches the caller.
            XmlNode xn = doc.SelectSingleNode("RevitTemp");
            XmlNodeList xnl = xn.ChildNodes;
            foreach (XmlNode x in xnl)
            {
                try
                {
                    // Comment and text nodes are not XmlElement, so this cast throws for them; the
                    // empty catch skips such nodes and moves on to the next child.
                    XmlElement xe = (XmlElement)x;
                    if (xe.GetAttribute("key").ToString().Contains(Compare))
                    {
                        tempPath = xe.GetAttribute("value").ToString();
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            return tempPath;
        }


        /// <summary>
        /// Reads only the first line of the file; for a line "a/b/c/d", CanEnter becomes "c" and
        /// Verision becomes "d".
        /// </summary>
        public void GetLastUserCodeAndPassword(string path)
        {
            StreamReader reader = new StreamReader(path);
            string strLine = reader.ReadLine();
            // An empty file gives a null line, and both fields keep their previous values.
            if (strLine != null)
            {
                // A line with fewer than four slash-separated parts makes the index out of range
                // and throws to the caller.
                CanEnter = strLine.Split('/')[2];
                Verision = strLine.Split('/')[3];
            }
            reader.Close();
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Removes the 2018 add-in manifest from the Addins folder on every shutdown;
            // File.Delete does nothing if the file is already gone, and the method always reports
            // success.
            File.Delete("C:/ProgramData/Autodesk/Revit/Addins/2018/光伏发电.addin");

            return Result.Succeeded;
        }


        /// <summary>
        /// Builds the whole ribbon inside one try block, so the first failure stops all later
        /// buttons from being added. The error text is shown in a message box, and the method still
        /// returns Succeeded.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            #region 按钮
            try
            {
                //创建选项卡
                string tabName = @"SEPD光伏设计";
                // Revit throws if a tab with this name already exists, and that skips every panel
                // and button below.
                application.CreateRibbonTab(tabName);

                RibbonPanel rPanel = application.CreateRibbonPanel(tabName, @"环境设置");
                RibbonPanel rPanel2 = application.CreateRibbonPanel(tabName, @"组件布置");
                RibbonPanel rPanel3 = application.CreateRibbonPanel(tabName, @"桩基布置");
                RibbonPanel rPanel6 = application.CreateRibbonPanel(tabName, @"光伏板编号");
                RibbonPanel rPanel10 = application.CreateRibbonPanel(tabName, @"电缆生成");


                // Arguments are the internal name, the visible text, the assembly path and the
                // full class name of the command that Revit runs on click.
                PushButtonData buttonData8 = new PushButtonData(
                    @"设置太阳时", @"设置太阳时", dllPath2,
                    @"LORLAZA.NewEnergy.Photovoltaic.TimeCalculation.TimeCalculation");
                PushButton pushButton8 = rPanel.AddItem(buttonData8) as PushButton;
                // A missing icon file throws when the image is loaded, which ends the try block
                // and leaves the rest of the ribbon unbuilt.
                pushButton8.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\自动地形.png", UriKind.RelativeOrAbsolute));
                pushButton8.ToolTip = "设置太阳时";
                pushButton8.LongDescription = "设置太阳时";


                PushButtonData buttonDataa = new PushButtonData(
                    @"绘制用地范围", @"绘制用地范围", dllPath,
                    @"PridaLor.AutoReadAutoDesk");
                PushButton pushButtona = rPanel.AddItem(buttonDataa) as PushButton;
                pushButtona.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButtona.ToolTip = "绘制用地范围";
                pushButtona.LongDescription = "绘制用地范围";

                // Several buttons use short numeric internal names such as "19" while showing a
                // descriptive label; only the second argument is what the user sees.
                PushButtonData buttonDatab = new PushButtonData(
                   @"19", @"重命名地形", dllPath,
                    @"PridaLor.RenameTopoGraph");
                PushButton pushButtonb = rPanel.AddItem(buttonDatab) as PushButton;
                pushButtonb.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButtonb.ToolTip = "重命名地形";
                pushButtonb.LongDescription = "重命名地形";


                //创建一个按钮
                PushButtonData buttonData22 = new PushButtonData(
                      @"自动电缆", @"自动电缆", dllPath,
                       @"PridaLor.ModuleAutoCreateCable");
                //创建一个按钮
                PushButton pushButton22 = rPanel10.AddItem(buttonData22) as PushButton;
                // Many buttons reuse this same icon file, so a change to it affects all of them.
                pushButton22.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButton22.ToolTip = "选择逆变器自动生成电缆";
                pushButton22.LongDescription = "选择逆变器自动生成电缆";

                //创建一个按钮
                PushButtonData buttonData23 = new PushButtonData(
                      @"手动电缆", @"手动电缆", dllPath,
                       @"PridaLor.SelectSomePointsToCreateCable");
                //创建一个按钮
                PushButton pushButton23 = rPanel10.AddItem(buttonData23) as PushButton;
                pushButton23.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButton23.ToolTip = "选择几个关键点生成电缆";
                pushButton23.LongDescription = "选择几个关键点生成电缆";

                //创建一个按钮
                PushButtonData buttonData4 = new PushButtonData(
                      @"固定式组件单选布置", @"固定式组件单选布置", dllPath,
                       @"PridaLor.SinglePvModule");
                //创建一个按钮
                PushButton pushButton4 = rPanel2.AddItem(buttonData4) as PushButton;
                pushButton4.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\多边形布置.png", UriKind.RelativeOrAbsolute));
                pushButton4.ToolTip = "边形区域光伏板布置";
                pushButton4.LongDescription = "边形区域光伏板布置";

                PushButtonData buttonData2 = new PushButtonData(
                      @"组件范围布置", @"固定式组件范围布置", dllPath,
                       @"PridaLor.SettingSolarRecBySelectPolynRangDSTest");
                PushButton pushButton2 = rPanel2.AddItem(buttonData2) as PushButton;
                pushButton2.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\多边形布置.png", UriKind.RelativeOrAbsolute));
                pushButton2.ToolTip = "边形区域光伏板布置";
                pushButton2.LongDescription = "边形区域光伏板布置";

                // The long description explains the workflow: pick the CAD red-line layer first,
                // then a red-line region, and the modules are numbered by inverter.
                PushButtonData buttonData2a = new PushButtonData(
                       @"4", @"根据逆变器编号", dllPath,
                        @"PridaLor.AutoReadAutoDeskInvert");
                PushButton pushButton2a = rPanel2.AddItem(buttonData2a) as PushButton;
                pushButton2a.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏阴影.png", UriKind.RelativeOrAbsolute));
                pushButton2a.ToolTip = "光伏组件根据逆变器编号";
                pushButton2a.LongDescription = @"选择CAD红线图层，再次选择某个红线范围，进行光伏组件根据逆变器编号";

              

                
                PushButtonData buttonData11 = new PushButtonData(
                     @"11", @"光伏板组串定义", dllPath,
                     @"PridaLor.AutoMoudleCoding");
                PushButton pushButton11 = rPanel2.AddItem(buttonData11) as PushButton;
                pushButton11.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏布置.png", UriKind.RelativeOrAbsolute));
                pushButton11.ToolTip = "光伏板组串定义";
                pushButton11.LongDescription = "根据设定光伏板布置参数，进行光伏板组串定义";

                // This is the only button on the pile-layout panel; it runs a command that moves
                // piles along with the panels.
                PushButtonData buttonData12 = new PushButtonData(
                         @"桩随板动", @"桩随板动", dllPath,
                         @"PridaLor.AutoFoundationNumber_ZSBDNew");
                PushButton pushButton12 = rPanel3.AddItem(buttonData12) as PushButton;
                pushButton12.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButton12.ToolTip = "桩随板动";
                pushButton12.LongDescription = "桩随板动";



                // A split button groups commands in a drop-down; the push buttons added to it
                // below become its entries instead of separate buttons on the panel.
                SplitButtonData splitBtnData = new SplitButtonData("位置调整", "位置调整");
                SplitButton splitButton = rPanel2.AddItem(splitBtnData) as SplitButton;
                splitButton.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\单排创建.png", UriKind.RelativeOrAbsolute));


                PushButtonData buttonData6 = new PushButtonData(
                       @"7", @"光伏板横向移动", dllPath,
                       @"PridaLor.SelectOneOrMoreSolarToMoveHor");
                // AddPushButton on the split button returns the new entry directly, so no cast is
                // needed, unlike the panel AddItem calls above.
                PushButton ro2 = splitButton.AddPushButton(buttonData6);
                ro2.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\横向移动.png", UriKind.RelativeOrAbsolute));
                ro2.ToolTip = "光伏板横向移动";
                ro2.LongDescription = "光伏板横向移动";

                PushButtonData buttonData7 = new PushButtonData(
                       @"8", @"光伏板纵向移动", dllPath,
                       @"PridaLor.SelectOneOrMoreSolarToMoveVer");
                PushButton ro3 = splitButton.AddPushButton(buttonData7);
                ro3.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向移动.png", UriKind.RelativeOrAbsolute));
                ro3.ToolTip = "光伏板纵向移动";
                ro3.LongDescription = "光伏板纵向移动";


                // The second split button groups the horizontal array and vertical multi-row copy
                // commands on the same module-layout panel.
                SplitButtonData splitBtnData2 = new SplitButtonData("光伏阵列", "光伏阵列");
                SplitButton splitButton2 = rPanel2.AddItem(splitBtnData2) as SplitButton;
                splitButton2.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\横向移动.png", UriKind.RelativeOrAbsolute));

                PushButtonData buttonData8a = new PushButtonData(
                       @"10", @"光伏横向阵列", dllPath,
                       @"PridaLor.SelectOneOrMoreSolarToCopyHor");
                //创建一个按钮
                PushButton pushButton8a = splitButton2.AddPushButton(buttonData8a);
                pushButton8a.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButton8a.ToolTip = "光伏横纵向阵列";
                pushButton8a.LongDescription = "光伏横纵向阵列";

                PushButtonData buttonData8b = new PushButtonData(
                       @"17", @"纵向复制", dllPath,
                       @"PridaLor.SelectOneOrMoreSolarToCopyVer");
                //创建一个按钮
                PushButton pushButton8b = splitButton2.AddPushButton(buttonData8b);
                pushButton8b.LargeImage = new BitmapImage(new Uri(GenDllPath + @"\SepdBuliding\ICON\光伏板纵向阵列.png", UriKind.RelativeOrAbsolute));
                pushButton8b.ToolTip = "多排纵向复制";
                pushButton8b.LongDescription = "多排纵向复制";

                #endregion


            }
            catch (Exception csEx)
            {
                // Shows the full exception text, including the stack trace, so the user can see
                // which button or icon failed.
                System.Windows.Forms.MessageBox.Show(csEx.ToString());
            }
            return Result.Succeeded;
        }
    }
}

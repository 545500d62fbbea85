/*
 * Loads photovoltaic arrays and components from an XML library file into Pvp and PvpComponent
 * objects. readPvpFromLibrary first calls readPvpComponentFromLibrary on the same path, then reads
 * /library/pvps and links each array to a component by the integer in its PComponent element. Both
 * readers take the number of entries from a count attribute, read that many element children in
 * order, and parse each known child with TryParse, so unparsable numbers become 0. They return
 * null when the file, the section or a usable count is absent. On an exception they show a message
 * box and return whatever list they had built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace PridaLor
{
    class ReadConfig
    {
        /// <summary>
        /// 从库文件中读取光伏方阵(矩阵)
        /// </summary>
        /// <param name="fullPathName">自定义路径的参数</param>
        /// <returns>返回从库中读取的方阵集合(矩阵集合)</returns>
        public List<Pvp> readPvpFromLibrary(string fullPathName = @"C:\ProgramData\BELRORA\Regions.log")
        {
            // This stays null unless the pvps section has a non-blank count. Callers therefore get
            // null, not an empty list, for a missing file, a missing section, or a missing or
            // blank count, and a missing file shows no message.
            List<Pvp> ret = null;
            List<PvpComponent> pvpComponents;
            if (File.Exists(fullPathName))
            {
                try
                {
                    if (File.Exists(fullPathName))
                    {
                        // Components are loaded first so the PComponent ids below can be resolved;
                        // this opens the file a second time. If that read fails it shows its own
                        // message and yields null or a partial list, and arrays whose id finds no
                        // match then get a new default component.
                        pvpComponents = readPvpComponentFromLibrary(fullPathName);
                        //读取
                        XmlDocument doc = new XmlDocument();
                        // With XmlResolver set to null, Load does not fetch external DTDs or
                        // entities the file refers to.
                        doc.XmlResolver = null;
                        doc.Load(fullPathName);

                        // Only the first pvps element under the library root is used; any later
                        // ones are ignored.
                        XmlNodeList xmlList = doc.SelectNodes("/library/pvps");

                        if (xmlList != null && xmlList.Count > 0)
                        {
                            XmlNode pvpsNode = xmlList.Item(0);

                            if (pvpsNode.Attributes != null && pvpsNode.Attributes.GetNamedItem("count") != null)
                            {
                                string s = pvpsNode.Attributes["count"].Value;

                                // removeblank strips spaces, tabs, line breaks and NUL, so a count
                                // made only of whitespace counts as blank and leaves ret null. The
                                // raw s, not the stripped text, is what goes to Convert.ToInt32
                                // below.
                                if (removeblank(s) != null && removeblank(s) != "")
                                {
                                    ret = new List<Pvp>();
                                    // Only the element children are taken, so comments between
                                    // them are skipped. A count larger than the number of
                                    // elements makes Item return null, and the next
                                    // SelectSingleNode throws.
                                    XmlNodeList tnList = pvpsNode.SelectNodes("*");
                                    // Convert.ToInt32 accepts surrounding whitespace but not inner
                                    // spaces, so " 2 " gives 2. "1 2" passes the blank check and
                                    // then throws FormatException; the catch reports it, and the
                                    // method returns the empty list already in ret. A count of 0
                                    // or a negative count also yields an empty list.
                                    int n = Convert.ToInt32(s);


                                    for (int i = 0; i < n; i++)
                                    {
                                        // Each array starts from the constructor's defaults, so a
                                        // missing child element keeps that default. For example,
                                        // no CDirection element leaves the first CDirections
                                        // label.
                                        Pvp pvp = new Pvp();
                                        XmlNode pvpNode = tnList.Item(i);
                                        // SelectSingleNode with a bare name matches only direct
                                        // children of this element, and when names repeat the
                                        // first one wins.
                                        XmlNode pvpSingleNode = pvpNode.SelectSingleNode("PType");
                                        if (pvpSingleNode != null)
                                        {
                                            pvp.PType = pvpSingleNode.InnerText;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("Name");
                                        if (pvpSingleNode != null)
                                        {
                                            pvp.Name = pvpSingleNode.InnerText;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("FamilyName");
                                        if (pvpSingleNode != null)
                                        {
                                            pvp.FamilyName = pvpSingleNode.InnerText;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("W");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            double doublet = 0.0;
                                            // TryParse uses the current culture's number format
                                            // and sets doublet to 0 when the text is not a number.
                                            // So "abc" or an empty element gives W = 0, and flag
                                            // is never checked.
                                            bool flag = double.TryParse(sext, out doublet);
                                            pvp.W = doublet;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("L");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            pvp.L = doublet;
                                        }

                                        pvpSingleNode = pvpNode.SelectSingleNode("PComponent");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            int intt = 0;
                                            // An unparsable id becomes 0 here, so it links to a
                                            // component whose Id is 0 if one exists.
                                            bool flag = int.TryParse(sext, out intt);

                                            if (pvpComponents != null && pvpComponents.Count() > 0)
                                                pvp.PComponent = pvpComponents.Where(x => x.Id == intt).FirstOrDefault();
                                            // No match, or no components at all, gives a fresh
                                            // PvpComponent rather than null. Only an array with no
                                            // PComponent element keeps PComponent null.
                                            if (pvp.PComponent == null)
                                                pvp.PComponent = new PvpComponent();
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("CNumberPerColumn");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            int intt = 0;
                                            bool flag = int.TryParse(sext, out intt);
                                            // The integer fields follow the same rule: text that
                                            // is not an integer, or that overflows Int32, stores
                                            // 0.
                                            pvp.CNumberPerColumn = intt;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("CNumberPerRow");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            int intt = 0;
                                            bool flag = int.TryParse(sext, out intt);
                                            pvp.CNumberPerRow = intt;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("LateralClearance");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            pvp.LateralClearance = doublet;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("LongitudinalGap");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            pvp.LongitudinalGap = doublet;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("NumberOfStringsPerLine");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            int intt = 0;
                                            bool flag = int.TryParse(sext, out intt);
                                            pvp.NumberOfStringsPerLine = intt;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("NumberOfStringsPerColumn");
                                        if (pvpSingleNode != null)
                                        {
                                            string sext = pvpSingleNode.InnerText;
                                            int intt = 0;
                                            bool flag = int.TryParse(sext, out intt);
                                            pvp.NumberOfStringsPerColumn = intt;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("CDirection");
                                        if (pvpSingleNode != null)
                                        {
                                            // Direction text is copied as it is, without checking
                                            // it against CDirections or OutDirections.
                                            pvp.CDirection = pvpSingleNode.InnerText;
                                        }
                                        pvpSingleNode = pvpNode.SelectSingleNode("OutDirection");
                                        if (pvpSingleNode != null)
                                        {
                                            pvp.OutDirection = pvpSingleNode.InnerText;
                                        }
                                        // ret grows one array at a time, so an exception partway
                                        // through leaves the earlier arrays in the list that is
                                        // returned.
                                        ret.Add(pvp);
                                        pvp = null;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, from malformed XML in Load to a missing element child, ends the
                    // read here. The message box shows ex.Message and nothing is rethrown.
                    MessageBox.Show("\t读取光伏方阵失败！\n\t" + ex.Message);
                }
                return ret;
            }
            else
            {
                return ret;
            }
        }
        /// <summary>
        /// 从库文件中读取光伏组件（矩阵）
        /// </summary>
        /// <param name="fullPathName">自定义路径的参数</param>
        /// <returns>返回从库中读取的矩阵集合</returns>
        public List<PvpComponent> readPvpComponentFromLibrary(string fullPathName)
        {
            // Same contract as readPvpFromLibrary: null for a missing file, section or blank
            // count, and a partial list after an exception.
            List<PvpComponent> ret = null;
            if (File.Exists(fullPathName))
            {
                try
                {
                    if (File.Exists(fullPathName))
                    {

                        //读取
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(fullPathName);

                        // Only the first pvpcomponents section is read.
                        XmlNodeList xmlList = doc.SelectNodes("/library/pvpcomponents");

                        if (xmlList != null && xmlList.Count > 0)
                        {
                            XmlNode pvpComponentsNode = xmlList.Item(0);

                            if (pvpComponentsNode.Attributes != null && pvpComponentsNode.Attributes.GetNamedItem("count") != null)
                            {
                                string s = pvpComponentsNode.Attributes["count"].Value;

                                if (removeblank(s) != null && removeblank(s) != "")
                                {
                                    // This is assigned before the count is converted, so a
                                    // non-numeric count returns an empty list after the message
                                    // box, not null.
                                    ret = new List<PvpComponent>();
                                    XmlNodeList tnList = pvpComponentsNode.SelectNodes("*");
                                    // As with arrays, only element children are taken, and extra
                                    // elements past the count are skipped.
                                    int n = Convert.ToInt32(s);

                                    for (int i = 0; i < n; i++)
                                    {
                                        PvpComponent pc = new PvpComponent();
                                        // If count is larger than the number of element children,
                                        // pcNode is null and the next line throws, ending the read
                                        // with the components gathered so far.
                                        XmlNode pcNode = tnList.Item(i);

                                        XmlNode pcSingleNode = pcNode.SelectSingleNode("Id");
                                        if (pcSingleNode != null)
                                        {
                                            string sext = pcSingleNode.InnerText;
                                            // The -1 start is overwritten, because TryParse sets
                                            // intt to 0 on failure. An unparsable Id is therefore
                                            // stored as 0, which matches arrays whose PComponent
                                            // text also fails to parse.
                                            int intt = -1;
                                            bool flag = Int32.TryParse(sext, out intt);
                                            pc.Id = intt;
                                        }
                                        pcSingleNode = pcNode.SelectSingleNode("Power");
                                        if (pcSingleNode != null)
                                        {
                                            string sext = pcSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            // Power, Length, Width and Thickness parse the same
                                            // way, giving 0 for text that is not a number in the
                                            // current culture. A missing element leaves the
                                            // PvpComponent default in place.
                                            pc.Power = doublet;
                                        }
                                        pcSingleNode = pcNode.SelectSingleNode("Length");
                                        if (pcSingleNode != null)
                                        {
                                            string sext = pcSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            pc.Length = doublet;
                                        }
                                        pcSingleNode = pcNode.SelectSingleNode("Width");
                                        if (pcSingleNode != null)
                                        {
                                            string sext = pcSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            pc.Width = doublet;
                                        }
                                        pcSingleNode = pcNode.SelectSingleNode("Thickness");
                                        if (pcSingleNode != null)
                                        {
                                            string sext = pcSingleNode.InnerText;
                                            double doublet = 0.0;
                                            bool flag = double.TryParse(sext, out doublet);
                                            pc.Thickness = doublet;
                                        }
                                        // Components are appended in document order, which decides
                                        // which duplicate Id FirstOrDefault finds first in
                                        // readPvpFromLibrary.
                                        ret.Add(pc);
                                        pc = null;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("\t读取光伏组件失败！\n\t" + ex.Message);
                }

                return ret;
            }
            else
            {
                return ret;
            }
        }
        /// <summary>
        /// Removes every ASCII space, then every \n, \r, \t and NUL, and returns what is left; for
        /// example " 1 2\r\n" becomes "12". Other whitespace, such as non-breaking spaces, is kept.
        /// The result is never null, but a null argument throws at ToCharArray.
        /// </summary>
        public static string removeblank(string remove_string)
        {
            string text = null;
            char[] array = remove_string.ToCharArray();
            IEnumerator<char> enumerator = ((IEnumerable<char>)array).GetEnumerator();
            StringBuilder stringBuilder = new StringBuilder();

            while (enumerator.MoveNext())
            {
                // Spaces are dropped in this single pass over the characters; the other control
                // characters are removed afterwards by Replace.
                stringBuilder.Append(enumerator.Current != ' ' ? enumerator.Current.ToString() : string.Empty);
            }
            text = stringBuilder.ToString();
            text = text.Replace("\n", "");
            text = text.Replace("\r", "");
            text = text.Replace("\t", "");
            return text.Replace("\0", "");
        }
    }
}

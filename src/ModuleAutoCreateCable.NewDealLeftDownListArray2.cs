/*
 * Builds one cable route from each combiner box in LeftDownList to the point MPVSLocation, then
 * passes each route to CreateRfaLine. A first loop writes MPVSRowNumber on every box by grouping
 * close Y values. A second loop sets IsTheHeadPvCombiner on the box with the largest X in each
 * row. A third loop walks the rows and, for each box, collects a chain of boxes in later rows that
 * stay within RowDistance in Y and NextHorDistance in X. It turns that chain into a polyline that
 * ends at MPVSLocation and names it from MPVSCode. Row numbers and head flags live on the shared
 * MPVSClass objects, so the three loops must run in this order.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PridaLor
{
    partial class ModuleAutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// Creat the Wires between MPVS
        /// </summary>
        /// <param name="Revit_Doc"></param>
        /// <param name="RowDistance"></param>
        /// <param name="ColDistance"></param>
        /// <param name="MPVSLocation"></param>
        /// <param name="CenterDistance"></param>
        /// <param name="invertername"></param>
        /// <param name="pvModules"></param>
        /// <param name="NextHorDistance"></param>
        private void NewDealLeftDownListArray2(Document Revit_Doc, double RowDistance, double ColDistance, XYZ MPVSLocation,
            double CenterDistance, string invertername, List<DirectShape> pvModules, double NextHorDistance)
        {
            // pvModules is read only for this count. With an empty list nothing happens, and row
            // numbers and head flags already on the boxes are left untouched.
            if (pvModules.Count > 0)
            {
                // The first box always opens row 1.
                double NowDepart = 0;
                // When the loop ends, NowRowNumer holds the number of rows. Rows are numbered from
                // 1, and the later loops run from 1 to this value inclusive.
                int NowRowNumer = 0;
                // Grouping relies on LeftDownList already being ordered by Y. A box joins the
                // current row when its Y is within RowMinestDistance / 2 of the previous box, not
                // of the first box in the row. Example with RowMinestDistance 10: Y values 0.5, 3,
                // 7, 20 give rows 1, 1, 1, 2, because each step of 2.5 to 4 stays under 5, while 7
                // to 20 does not.
                foreach (MPVSClass m in LeftDownList)
                {
                    // Each box's MPVSRowNumber is overwritten here, so any row number from an
                    // earlier call is replaced. The head flags are not reset.
                    if (NowRowNumer == 0 || Math.Abs(m.MPVSLocation.Y - NowDepart) > RowMinestDistance / 2.0)
                    {
                        NowDepart = m.MPVSLocation.Y;
                        NowRowNumer++;
                        m.MPVSRowNumber = NowRowNumer;
                    }
                    else
                    {
                        m.MPVSRowNumber = NowRowNumer;
                        NowDepart = m.MPVSLocation.Y;
                    }
                }

                //先找汇流箱在每一排的位置
                for (int i = 1; i < NowRowNumer + 1; i++)
                {
                    // Each row is rebuilt by scanning the whole of LeftDownList, so boxes in a row
                    // keep their LeftDownList order.
                    List<MPVSClass> NowRowMPVSClassList = new List<MPVSClass>();
                    //找到每一排
                    foreach (MPVSClass m in LeftDownList)
                    {
                        if (m.MPVSRowNumber == i)
                        {
                            NowRowMPVSClassList.Add(m);
                        }
                    }
                    //如果这一排在纵轴上只有一个MPVS
                    if (NowRowMPVSClassList.Count == 1)
                    {
                        // A lone box is its own row's head. Because this loop only ever sets the
                        // flag to true, a box flagged before this call stays a head.
                        NowRowMPVSClassList[0].IsTheHeadPvCombiner = true;
                    }
                    //如果这一排在纵轴上有多个MPVS
                    if (NowRowMPVSClassList.Count > 1)
                    {
                        //找每一排最东端的汇流箱
                        double MaxEast = double.MinValue;
                        // The comparison is strict, so when two boxes share the largest X, the one
                        // that comes first in LeftDownList becomes the head.
                        MPVSClass MaxEastObject = null;
                        foreach (MPVSClass m in NowRowMPVSClassList)
                        {
                            if (m.MPVSLocation.X > MaxEast)
                            {
                                MaxEast = m.MPVSLocation.X;
                                MaxEastObject = m;
                            }
                        }
                        //把这一排最东端的汇流箱的变量值设置为真
                        MaxEastObject.IsTheHeadPvCombiner = true;
                    }
                }

                //找到了每一排最东端的MPVS
                for (int i = 1; i < NowRowNumer + 1; i++)
                {
                    // This second walk over the rows relies on the head flags set by the walk
                    // above. Every box ends up in exactly one of the two branches below, so each
                    // box produces one cable.
                    List<MPVSClass> NowRowMPVSClassList = new List<MPVSClass>();
                    //找到每一排
                    foreach (MPVSClass m in LeftDownList)
                    {
                        if (m.MPVSRowNumber == i)
                        {
                            NowRowMPVSClassList.Add(m);
                        }
                    }
                    // The loop above has already flagged a lone box as head, so the inner check
                    // passes for every single-box row.
                    if (NowRowMPVSClassList.Count == 1)
                    {
                        if (NowRowMPVSClassList[0].IsTheHeadPvCombiner)
                        {
                            //如果是头，则比较两边的距离
                            List<MPVSClass> ConnectionMPVS = new List<MPVSClass>();
                            // UP1 and Across act as a cursor: the position of the last box added
                            // to the chain. Each new candidate is measured against the cursor, not
                            // against the starting box.
                            double UP1 = NowRowMPVSClassList[0].MPVSLocation.Y;
                            double Across = NowRowMPVSClassList[0].MPVSLocation.X;
                            foreach (MPVSClass m in LeftDownList)
                            {
                                if (m.MPVSRowNumber > i)
                                {
                                    // The chain is built in one pass over LeftDownList. Example
                                    // with RowDistance 30 and NextHorDistance 50: the box is at
                                    // (100, 0). A later-row box at (120, 25) joins and the cursor
                                    // moves there. A box at (150, 60) is then 35 away in Y, so it
                                    // is rejected.
                                    if (Math.Abs(m.MPVSLocation.Y - UP1) < RowDistance && Math.Abs(m.MPVSLocation.X - Across) < NextHorDistance)
                                    {
                                        ConnectionMPVS.Add(m);
                                        UP1 = m.MPVSLocation.Y;
                                        Across = m.MPVSLocation.X;
                                        // Here a box that is not a head can match. When it does,
                                        // the head of its row is appended too and the cursor moves
                                        // on to that head. The scan stops at the first head found
                                        // in that row.
                                        if (!m.IsTheHeadPvCombiner)
                                        {
                                            foreach (MPVSClass s in LeftDownList)
                                            {
                                                if (s.MPVSRowNumber == m.MPVSRowNumber && s.IsTheHeadPvCombiner)
                                                {
                                                    ConnectionMPVS.Add(s);
                                                    UP1 = s.MPVSLocation.Y;
                                                    Across = s.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //再判断是否找到了下一个MPVS
                            if (ConnectionMPVS.Count == 0)
                            {
                                //水平位置不等，即证明这个箱子是离排的最远的一段了
                                if (Math.Abs(NowRowMPVSClassList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(NowRowMPVSClassList[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                                {
                                    //找刚好比它多一排的
                                    foreach (MPVSClass m in LeftDownList)
                                    {
                                        // The fallback looks one row back (i - 1) for a head. For
                                        // i equal to 1 this is row 0, which holds no box.
                                        if (m.MPVSRowNumber == i - 1 && m.IsTheHeadPvCombiner)
                                        {
                                            // Nothing was added yet, so UP1 is still this box's
                                            // own Y. The fixed limit of 20 applies to Y only;
                                            // unlike the matching step for rows with several
                                            // boxes, no X limit applies here.
                                            if (Math.Abs(m.MPVSLocation.Y - UP1) < 20)
                                            {
                                                ConnectionMPVS.Add(m);
                                                UP1 = m.MPVSLocation.Y;
                                                Across = m.MPVSLocation.X;
                                                break;
                                            }
                                        }
                                    }

                                    //如果找到下一排的了，则往后查找下一个
                                    if (ConnectionMPVS.Count > 0)
                                    {
                                        // The forward chain restarts from the head found one row
                                        // back. Only heads in rows after it are taken, each
                                        // measured against the moving cursor.
                                        UP1 = ConnectionMPVS[0].MPVSLocation.Y;
                                        Across = ConnectionMPVS[0].MPVSLocation.X;
                                        foreach (MPVSClass m in LeftDownList)
                                        {
                                            if (m.MPVSRowNumber > ConnectionMPVS[0].MPVSRowNumber && m.IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(m.MPVSLocation.Y - UP1) < RowDistance && Math.Abs(m.MPVSLocation.X - Across) < NextHorDistance)
                                                {
                                                    ConnectionMPVS.Add(m);
                                                    UP1 = m.MPVSLocation.Y;
                                                    Across = m.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // pointracks is the route polyline and starts at the box. nowRowNumber
                            // records the row of the last detour head chosen, so later detours
                            // only move to higher rows.
                            List<XYZ> pointracks = new List<XYZ>();
                            //第一点
                            pointracks.Add(NowRowMPVSClassList[0].MPVSLocation);
                            int nowRowNumber = NowRowMPVSClassList[0].MPVSRowNumber;
                            // A box already within CenterDistance of MPVSLocation in X skips the
                            // chain walk. Its route is only the start point plus the closing
                            // corner and the end point.
                            if (Math.Abs(pointracks[pointracks.Count - 1].X - MPVSLocation.X) > CenterDistance)
                            {
                                XYZ nn = pointracks[pointracks.Count - 1];
                                for (int j = 0; j < ConnectionMPVS.Count; j++)
                                {
                                    // The next point is moved to the cursor's Z, so every route
                                    // point before the final MPVSLocation stays at the box's
                                    // height. Points within 1 of the cursor are skipped.
                                    XYZ NextPoint = new XYZ(ConnectionMPVS[j].MPVSLocation.X, ConnectionMPVS[j].MPVSLocation.Y, nn.Z);
                                    //如果当前点与下一个点不重合，继续创建
                                    if (NextPoint.DistanceTo(nn) > 1)
                                    {
                                        // The next chain point lies east of the cursor. Instead of
                                        // going straight to it, the code looks in the chain for
                                        // the nearest head east of the cursor to use as a detour.
                                        if (nn.X < NextPoint.X)
                                        {
                                            //建线
                                            XYZ TemNextPoint = XYZ.Zero;
                                            // 9999999 is the starting best distance, so a
                                            // candidate farther away than that is never picked.
                                            double minestdistance = 9999999;
                                            MPVSClass TemNowRowNumMPVS = null;
                                            foreach (MPVSClass m in ConnectionMPVS)
                                            {
                                                // A candidate must be a head in a row after
                                                // nowRowNumber and not in the row of the last chain
                                                // entry. nowRowNumber is raised whenever a closer
                                                // candidate is found, so later candidates must lie
                                                // in even higher rows. The pick therefore depends on
                                                // chain order.
                                                if (m.MPVSRowNumber > nowRowNumber && m.IsTheHeadPvCombiner && !(m.MPVSRowNumber == ConnectionMPVS[ConnectionMPVS.Count - 1].MPVSRowNumber))
                                                {
                                                    if (m.MPVSLocation.X > nn.X)
                                                    {
                                                        double distance = m.MPVSLocation.DistanceTo(nn);
                                                        if (distance < minestdistance)
                                                        {
                                                            nowRowNumber = m.MPVSRowNumber;
                                                            minestdistance = distance;
                                                            TemNowRowNumMPVS = m;
                                                            TemNextPoint = m.MPVSLocation;
                                                        }
                                                    }
                                                }
                                            }
                                            // X equal to 0 is the "nothing found" marker, so a
                                            // candidate lying exactly at X = 0 is treated as no
                                            // candidate.
                                            if (TemNextPoint.X != 0)
                                            {
                                                // If the target point's Y is within CenterDistance
                                                // of MPVSLocation.Y, one point drops straight to
                                                // MPVSLocation.Y. Otherwise the route turns
                                                // horizontally first, then vertically. Example:
                                                // cursor (0, 0), target (10, 40): the X gap 10 is
                                                // less than the Y gap 40, so the points are (10, 0)
                                                // and (10, 40).
                                                if (Math.Abs(nn.X - TemNextPoint.X) < Math.Abs(nn.Y - TemNextPoint.Y))
                                                {
                                                    if (Math.Abs(TemNextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, MPVSLocation.Y, nn.Z));
                                                    }
                                                    else
                                                    {
                                                        pointracks.Add(new XYZ(TemNextPoint.X, nn.Y, nn.Z));
                                                        pointracks.Add(new XYZ(TemNextPoint.X, TemNextPoint.Y, nn.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    // When the X gap is not smaller than the Y gap, the
                                                    // order flips: a vertical leg comes first, then a
                                                    // horizontal one. Example: cursor (0, 0), target
                                                    // (40, 10) gives (0, 10) and then (40, 10).
                                                    if (Math.Abs(TemNextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, MPVSLocation.Y, nn.Z));
                                                    }
                                                    else
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, TemNextPoint.Y, nn.Z));
                                                        pointracks.Add(new XYZ(TemNextPoint.X, TemNextPoint.Y, nn.Z));
                                                    }
                                                }
                                            }
                                            // The cursor moves to the last route point. If no
                                            // detour was added, it stays where it was, so the
                                            // westward check below sees the same cursor.
                                            nn = pointracks[pointracks.Count - 1];
                                        }
                                        //建线
                                        if (nn.X > NextPoint.X)
                                        {
                                            // The same detour search runs when the next chain
                                            // point lies west. It still accepts only heads east of
                                            // the cursor.
                                            XYZ TemNextPoint = XYZ.Zero;
                                            double minestdistance = 9999999;
                                            MPVSClass TemNowRowNumMPVS = null;
                                            foreach (MPVSClass m in ConnectionMPVS)
                                            {
                                                if (m.MPVSRowNumber > nowRowNumber && m.IsTheHeadPvCombiner && !(m.MPVSRowNumber == ConnectionMPVS[ConnectionMPVS.Count - 1].MPVSRowNumber))
                                                {
                                                    if (m.MPVSLocation.X > nn.X)
                                                    {
                                                        double distance = m.MPVSLocation.DistanceTo(nn);
                                                        if (distance < minestdistance)
                                                        {
                                                            nowRowNumber = m.MPVSRowNumber;
                                                            minestdistance = distance;
                                                            TemNowRowNumMPVS = m;
                                                            TemNextPoint = m.MPVSLocation;
                                                        }
                                                    }
                                                }
                                            }
                                            // The leg choice matches the eastward case.
                                            if (TemNextPoint.X != 0)
                                            {
                                                if (Math.Abs(nn.X - TemNextPoint.X) < Math.Abs(nn.Y - TemNextPoint.Y))
                                                {
                                                    if (Math.Abs(TemNextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, MPVSLocation.Y, nn.Z));
                                                    }
                                                    else
                                                    {
                                                        pointracks.Add(new XYZ(TemNextPoint.X, nn.Y, nn.Z));
                                                        pointracks.Add(new XYZ(TemNextPoint.X, TemNextPoint.Y, nn.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(TemNextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, MPVSLocation.Y, nn.Z));
                                                    }
                                                    else
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, TemNextPoint.Y, nn.Z));
                                                        pointracks.Add(new XYZ(TemNextPoint.X, TemNextPoint.Y, nn.Z));
                                                    }
                                                }
                                            }
                                            // With no detour head, the route heads for the chain
                                            // point itself. The choice uses that point's gaps to
                                            // MPVSLocation rather than the cursor's.
                                            if (TemNextPoint.X == 0)
                                            {
                                                if (Math.Abs(NextPoint.X - MPVSLocation.X) < Math.Abs(NextPoint.Y - MPVSLocation.Y))
                                                {
                                                    if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        // Here the single point drops to MPVSLocation.Y. The
                                                        // other near case below instead drops to
                                                        // NextPoint.Y.
                                                        pointracks.Add(new XYZ(nn.X, MPVSLocation.Y, nn.Z));
                                                    }
                                                    else
                                                    {
                                                        pointracks.Add(new XYZ(NextPoint.X, nn.Y, nn.Z));
                                                        pointracks.Add(new XYZ(NextPoint.X, NextPoint.Y, nn.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        pointracks.Add(new XYZ(nn.X, NextPoint.Y, nn.Z));
                                                    }
                                                    else
                                                    {
                                                        // Vertical leg to the chain point's Y, then
                                                        // horizontal leg to its X.
                                                        pointracks.Add(new XYZ(nn.X, NextPoint.Y, nn.Z));
                                                        pointracks.Add(new XYZ(NextPoint.X, NextPoint.Y, nn.Z));
                                                    }
                                                }
                                            }
                                            // The cursor moves to the newest point before the stop
                                            // test below.
                                            nn = pointracks[pointracks.Count - 1];
                                        }
                                        // The walk stops once the route is within CenterDistance
                                        // of MPVSLocation in X. Any remaining chain entries are
                                        // ignored.
                                        if (Math.Abs(pointracks[pointracks.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            //最后两点
                            XYZ EndPoint = pointracks[pointracks.Count - 1];
                            // The closing corner is placed along the larger gap. Example: end
                            // (100, 40), MPVSLocation (0, 0): the X gap 100 is larger than 40, so
                            // the corner is (100, 0), then (0, 0). The corner keeps the end's Z;
                            // the last point has MPVSLocation's own Z.
                            if (Math.Abs(EndPoint.X - MPVSLocation.X) > Math.Abs(EndPoint.Y - MPVSLocation.Y))
                            {
                                XYZ last = new XYZ(EndPoint.X, MPVSLocation.Y, EndPoint.Z);
                                pointracks.Add(last);
                                pointracks.Add(MPVSLocation);
                            }
                            else
                            {
                                XYZ last = new XYZ(MPVSLocation.X, EndPoint.Y, EndPoint.Z);
                                pointracks.Add(last);
                                pointracks.Add(MPVSLocation);
                            }

                            // The cable name uses characters 0 to 3 of MPVSCode, as in the branches
                            // for rows with several boxes. A shorter code makes Substring throw.
                            string parraName = "Cable_" + NowRowMPVSClassList[0].MPVSCode.Substring(0, 4);
                            // The route, the CableDepth and MinestDistance fields and the document
                            // go to CaculateDepth. Both the plain route and its result are passed
                            // to CreateRfaLine under the cable name.
                            List<XYZ> tpointracks = CaculateDepth(Revit_Doc, pointracks, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, parraName, pointracks, tpointracks);
                        }
                    }
                    // In a row with several boxes, each box gets its own cable. A head chains
                    // through later-row heads directly. A non-head box first runs toward its row's
                    // head, then follows the chain from that head.
                    if (NowRowMPVSClassList.Count > 1)
                    {
                        for (int j = 0; j < NowRowMPVSClassList.Count; j++)
                        {
                            //找接头
                            if (NowRowMPVSClassList[j].IsTheHeadPvCombiner)
                            {
                                //如果是头，则比较两边的距离
                                List<MPVSClass> ConnectionMPVS = new List<MPVSClass>();
                                // The cursor starts at this head, box j.
                                double UP1 = NowRowMPVSClassList[j].MPVSLocation.Y;
                                double Across = NowRowMPVSClassList[j].MPVSLocation.X;
                                foreach (MPVSClass m in LeftDownList)
                                {
                                    // Unlike the single-box search, only heads can join the chain
                                    // here, so non-head boxes in later rows are never pulled in.
                                    if (m.MPVSRowNumber > i && m.IsTheHeadPvCombiner)
                                    {
                                        if (Math.Abs(m.MPVSLocation.Y - UP1) < RowDistance && Math.Abs(m.MPVSLocation.X - Across) < NextHorDistance)
                                        {
                                            ConnectionMPVS.Add(m);
                                            UP1 = m.MPVSLocation.Y;
                                            Across = m.MPVSLocation.X;
                                        }
                                    }
                                }
                                // The distance test that opens the fallback looks at the row's
                                // first box, at index 0, not at box j.
                                if (ConnectionMPVS.Count == 0)
                                {
                                    //水平位置不等，即证明这个箱子是离排的最远的一段了
                                    if (Math.Abs(NowRowMPVSClassList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(NowRowMPVSClassList[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                                    {
                                        //找刚好比它多一排的
                                        foreach (MPVSClass m in LeftDownList)
                                        {
                                            if (m.MPVSRowNumber == i - 1 && m.IsTheHeadPvCombiner)
                                            {
                                                // Besides the fixed Y limit of 20, this fallback
                                                // also needs the previous-row head to be within
                                                // NextHorDistance in X.
                                                if (Math.Abs(m.MPVSLocation.Y - UP1) < 20 && Math.Abs(m.MPVSLocation.X - Across) < NextHorDistance)
                                                {
                                                    ConnectionMPVS.Add(m);
                                                    UP1 = m.MPVSLocation.Y;
                                                    Across = m.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }

                                        //如果找到下一排的了，则往后查找下一个
                                        if (ConnectionMPVS.Count > 0)
                                        {
                                            // The forward chain restarts from the previous-row
                                            // head and takes heads in later rows, each checked
                                            // against the moving cursor.
                                            UP1 = ConnectionMPVS[0].MPVSLocation.Y;
                                            Across = ConnectionMPVS[0].MPVSLocation.X;
                                            foreach (MPVSClass m in LeftDownList)
                                            {
                                                if (m.MPVSRowNumber > ConnectionMPVS[0].MPVSRowNumber && m.IsTheHeadPvCombiner)
                                                {
                                                    if (Math.Abs(m.MPVSLocation.Y - UP1) < RowDistance && Math.Abs(m.MPVSLocation.X - Across) < NextHorDistance)
                                                    {
                                                        ConnectionMPVS.Add(m);
                                                        UP1 = m.MPVSLocation.Y;
                                                        Across = m.MPVSLocation.X;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The route starts at the head box itself.
                                List<XYZ> pointracks = new List<XYZ>();
                                //第一点
                                pointracks.Add(NowRowMPVSClassList[j].MPVSLocation);
                                // Only a box more than CenterDistance from MPVSLocation in X walks
                                // the chain.
                                if (Math.Abs(pointracks[pointracks.Count - 1].X - MPVSLocation.X) > CenterDistance)
                                {
                                    XYZ nn = pointracks[pointracks.Count - 1];
                                    for (int l = 0; l < ConnectionMPVS.Count; l++)
                                    {
                                        // NextPoint keeps its own Z, but every point added uses
                                        // the cursor's Z.
                                        XYZ NextPoint = ConnectionMPVS[l].MPVSLocation;
                                        // Eastward, the route goes in one diagonal step straight
                                        // to the chain point. It does so only if that point is
                                        // within NextHorDistance in X and more than CenterDistance
                                        // from MPVSLocation on both axes; otherwise nothing is
                                        // added.
                                        if (nn.X < NextPoint.X)
                                        {
                                            if (Math.Abs(nn.X - NextPoint.X) < NextHorDistance && ConnectionMPVS[l].IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(NextPoint.X - MPVSLocation.X) > CenterDistance && Math.Abs(NextPoint.Y - MPVSLocation.Y) > CenterDistance)
                                                {
                                                    pointracks.Add(new XYZ(NextPoint.X, NextPoint.Y, nn.Z));
                                                }
                                            }
                                            // If a point was added, the cursor now shares
                                            // NextPoint's X, so the westward block below is
                                            // skipped. If nothing was added, the cursor is still
                                            // west of NextPoint, so that block is skipped too.
                                            nn = pointracks[pointracks.Count - 1];
                                        }
                                        // Westward, the route runs a vertical leg to the chain
                                        // point's Y, then a horizontal leg to its X. The cursor
                                        // then moves there.
                                        if (nn.X > NextPoint.X)
                                        {
                                            pointracks.Add(new XYZ(nn.X, NextPoint.Y, nn.Z));
                                            pointracks.Add(new XYZ(NextPoint.X, NextPoint.Y, nn.Z));
                                            nn = new XYZ(NextPoint.X, NextPoint.Y, nn.Z);
                                        }
                                        // The walk stops once the route is within CenterDistance
                                        // of MPVSLocation in X.
                                        if (Math.Abs(pointracks[pointracks.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // The closing corner follows the same larger-gap rule as the
                                // single-box branch.
                                XYZ EndPoint = pointracks[pointracks.Count - 1];
                                //最后两点
                                if (Math.Abs(EndPoint.X - MPVSLocation.X) > Math.Abs(EndPoint.Y - MPVSLocation.Y))
                                {
                                    XYZ last = new XYZ(EndPoint.X, MPVSLocation.Y, EndPoint.Z);
                                    pointracks.Add(last);
                                    pointracks.Add(MPVSLocation);
                                }
                                else
                                {
                                    // As for a single box, the corner is (inverter X, EndPoint.Y).
                                    XYZ last = new XYZ(MPVSLocation.X, EndPoint.Y, EndPoint.Z);
                                    pointracks.Add(last);
                                    pointracks.Add(MPVSLocation);
                                }
                                // The name comes from box j's own code, so each box in the row
                                // gets its own cable name.
                                string parraName = "Cable_" + NowRowMPVSClassList[j].MPVSCode.Substring(0, 4);
                                // The route is processed by CaculateDepth and CreateRfaLine in the
                                // same way as for single boxes.
                                List<XYZ> tpointracks = CaculateDepth(Revit_Doc, pointracks, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, parraName, pointracks, tpointracks);
                            }
                            // The flag is unchanged since the head branch above, so this branch
                            // and that one never both run for the same box.
                            if (!NowRowMPVSClassList[j].IsTheHeadPvCombiner)
                            {
                                //如果中而有头
                                MPVSClass TheHeadPv = null;
                                // The row's head is the first flagged box in row order. If no box
                                // is flagged, box j itself is used.
                                bool HaveHead = false;
                                foreach (MPVSClass m in NowRowMPVSClassList)
                                {
                                    if (m.IsTheHeadPvCombiner)
                                    {
                                        TheHeadPv = m;
                                        HaveHead = true;
                                        break;
                                    }
                                }
                                if (!HaveHead)
                                {
                                    TheHeadPv = NowRowMPVSClassList[j];
                                }
                                List<MPVSClass> ConnectionMPVS = new List<MPVSClass>();
                                // The chain search starts from the head's position, not from box
                                // j, so this box follows the same later-row heads as its head
                                // does.
                                double up1 = TheHeadPv.MPVSLocation.Y;
                                double across = TheHeadPv.MPVSLocation.X;
                                foreach (MPVSClass m in LeftDownList)
                                {
                                    if (m.MPVSRowNumber > i && m.IsTheHeadPvCombiner)
                                    {
                                        if (Math.Abs(m.MPVSLocation.Y - up1) < RowDistance && Math.Abs(m.MPVSLocation.X - across) < NextHorDistance)
                                        {
                                            ConnectionMPVS.Add(m);
                                            up1 = m.MPVSLocation.Y;
                                            across = m.MPVSLocation.X;
                                        }
                                    }
                                }
                                if (ConnectionMPVS.Count == 0)
                                {
                                    if (Math.Abs(NowRowMPVSClassList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance)
                                    {
                                        foreach (MPVSClass m in LeftDownList)
                                        {
                                            if (m.MPVSRowNumber > i && m.IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(m.MPVSLocation.Y - up1) < RowDistance && Math.Abs(m.MPVSLocation.X - across) < NextHorDistance)
                                                {
                                                    ConnectionMPVS.Add(m);
                                                    up1 = m.MPVSLocation.Y;
                                                    across = m.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                                List<XYZ> pointracks = new List<XYZ>();
                                //第一点
                                pointracks.Add(NowRowMPVSClassList[j].MPVSLocation);
                                // The leg toward the head is added only when the box is more than
                                // 5 from the head and more than CenterDistance from MPVSLocation
                                // on both axes.
                                if (NowRowMPVSClassList[j].MPVSLocation.DistanceTo(TheHeadPv.MPVSLocation) > 5)
                                {
                                    if (Math.Abs(NowRowMPVSClassList[j].MPVSLocation.X - MPVSLocation.X) > CenterDistance && Math.Abs(NowRowMPVSClassList[j].MPVSLocation.Y - MPVSLocation.Y) > CenterDistance)
                                    {
                                        // The leg ends ColDistance west of the head. Example: head
                                        // (200, 50), ColDistance 10. A box at (150, 30) lies below
                                        // the head and gets one point, (190, 30). A box at (150,
                                        // 70) gets (150, 50), then (190, 50).
                                        if (TheHeadPv.MPVSLocation.Y > NowRowMPVSClassList[j].MPVSLocation.Y)
                                        {
                                            pointracks.Add(new XYZ(TheHeadPv.MPVSLocation.X - ColDistance, NowRowMPVSClassList[j].MPVSLocation.Y,
                                                NowRowMPVSClassList[j].MPVSLocation.Z));
                                        }
                                        else
                                        {
                                            pointracks.Add(new XYZ(NowRowMPVSClassList[j].MPVSLocation.X,
                                                           TheHeadPv.MPVSLocation.Y,
                                                           NowRowMPVSClassList[j].MPVSLocation.Z));
                                            pointracks.Add(new XYZ(TheHeadPv.MPVSLocation.X - ColDistance,
                                                           pointracks[pointracks.Count - 1].Y,
                                                           pointracks[pointracks.Count - 1].Z));
                                        }
                                    }
                                }

                                // Chain walking starts from the last point, which may be the leg
                                // end just added rather than the box.
                                if (Math.Abs(pointracks[pointracks.Count - 1].X - MPVSLocation.X) > CenterDistance)
                                {
                                    XYZ nn = pointracks[pointracks.Count - 1];
                                    for (int l = 0; l < ConnectionMPVS.Count; l++)
                                    {
                                        XYZ NextPoint = ConnectionMPVS[l].MPVSLocation;
                                        // Eastward, the route runs a vertical leg to the chain
                                        // point's Y first; the horizontal leg is added only under
                                        // the distance limit below.
                                        if (nn.X < NextPoint.X)
                                        {
                                            pointracks.Add(new XYZ(nn.X, NextPoint.Y, nn.Z));
                                            // The fixed 100 limits how far east a link point is
                                            // joined. Beyond that distance only the vertical move
                                            // is added, and the cursor stays on it.
                                            if (Math.Abs(nn.X - NextPoint.X) < 100)
                                            {
                                                pointracks.Add(new XYZ(NextPoint.X, NextPoint.Y, nn.Z));
                                            }

                                            nn = pointracks[pointracks.Count - 1];
                                        }
                                        // Westward, the route runs a vertical leg then a
                                        // horizontal leg, and the cursor moves onto the chain
                                        // point at the cursor's Z.
                                        if (nn.X > NextPoint.X)
                                        {
                                            pointracks.Add(new XYZ(nn.X, NextPoint.Y, nn.Z));
                                            pointracks.Add(new XYZ(NextPoint.X, NextPoint.Y, nn.Z));
                                            nn = new XYZ(NextPoint.X, NextPoint.Y, nn.Z);
                                        }
                                        // The walk stops once the route is within CenterDistance
                                        // of MPVSLocation in X.
                                        if (Math.Abs(pointracks[pointracks.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // The closing corner again follows the larger-gap rule used for
                                // heads.
                                XYZ EndPoint = pointracks[pointracks.Count - 1];
                                //最后两点
                                if (Math.Abs(EndPoint.X - MPVSLocation.X) > Math.Abs(EndPoint.Y - MPVSLocation.Y))
                                {
                                    XYZ last = new XYZ(EndPoint.X, MPVSLocation.Y, EndPoint.Z);
                                    pointracks.Add(last);
                                    pointracks.Add(MPVSLocation);
                                }
                                else
                                {
                                    // As in the head branch, the corner is (inverter X,
                                    // EndPoint.Y).
                                    XYZ last = new XYZ(MPVSLocation.X, EndPoint.Y, EndPoint.Z);
                                    pointracks.Add(last);
                                    pointracks.Add(MPVSLocation);
                                }
                                // Each non-head box gets its own cable named from its own code,
                                // even though its route follows its head's chain.
                                string parraName = "Cable_" + NowRowMPVSClassList[j].MPVSCode.Substring(0, 4);
                                List<XYZ> tpointracks = CaculateDepth(Revit_Doc, pointracks, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, parraName, pointracks, tpointracks);
                            }
                        }
                    }
                }
            }
        }
    }
}

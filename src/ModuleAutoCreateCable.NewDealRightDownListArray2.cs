/*
 * Builds one cable route in a Revit document from each box in RightDownList to the point
 * MPVSLocation. Boxes are first grouped into rows by comparing each box's Y with the previous box
 * in list order, and the lowest-X box of each row is flagged as that row's head. For each box, a
 * chain of waypoints is collected from heads in later rows, plus the row's own head for a non-head
 * box. The route walks this chain by combining X and Y from the current point and each waypoint,
 * until its X comes within CenterDistance of MPVSLocation.X. A final two-point leg ends the route
 * at MPVSLocation, and the route then goes to CaculateDepth and CreateRfaLine under a name taken
 * from the box's code.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace PridaLor
{
    #region Revit外部命令——自动生成电缆走线
    /// <summary>
    /// Revit外部命令——自动生成电缆走线
    /// </summary>
    partial class ModuleAutoCreateCable : Autodesk.Revit.UI.IExternalCommand
    {
        #region 从右往左生成电缆路径msg
        /// <summary>
        /// pvModules only decides whether anything runs: an empty list means nothing happens, and
        /// all rows, heads and routes come from RightDownList. RowDistance and NextHorDistance are
        /// the Y and X tolerances for linking one head to the next in a chain. CenterDistance is
        /// how close a route coordinate must be to MPVSLocation to count as reached. Every point
        /// added during the walk keeps the Z of the route's starting box, and only the final point,
        /// MPVSLocation itself, carries its own Z.
        /// </summary>
        private void NewDealRightDownListArray2(Document Revit_Doc, double RowDistance, double ColDistance, XYZ MPVSLocation, double CenterDistance, string invertername, List<DirectShape> pvModules, double NextHorDistance)
        {
            if (pvModules.Count > 0)
            {

                // CurrCenterY holds the Y of the previous box, and CurrNum ends as the number of
                // rows found. Both later loops run over rows 1 to CurrNum, so a box with no row
                // number would never be routed.
                double CurrCenterY = 0;
                int CurrNum = 0;

                #region 求出每个点位于第几排
                // Row numbering works on neighbours. A new row starts when a box's Y differs from
                // the previous box's Y by more than half of RowMinestDistance. For example, with
                // RowMinestDistance 10, Ys of 100, 102, 104 and 120 give rows 1, 1, 1 and 2. A row
                // can drift slowly in Y and still stay one row, because CurrCenterY follows every
                // box and not the row's first box. The first box always opens row 1.
                foreach (MPVSClass item in RightDownList)
                {
                    // CurrNum == 0 forces the first box to open row 1 whatever its Y. Grouping
                    // follows list order, so two boxes at the same Y that have a differently
                    // placed box between them land in different rows.
                    if (CurrNum == 0 || Math.Abs(item.MPVSLocation.Y - CurrCenterY) > RowMinestDistance / 2.0)
                    {
                        CurrCenterY = item.MPVSLocation.Y;
                        CurrNum++;
                        // Row numbers never decrease along the list. Later code relies on this,
                        // because "a higher row number" also means "a box further on in
                        // RightDownList".
                        item.MPVSRowNumber = CurrNum;//赋值行信息
                    }
                    else
                    {
                        item.MPVSRowNumber = CurrNum;//赋值行信息
                        CurrCenterY = item.MPVSLocation.Y;
                    }
                }
                #endregion

                #region 标记每排的最左边的组串式光伏发电量控制单元
                //总共行数CurrNum
                for (int i = 1; i < CurrNum + 1; i++)
                {
                    // The members of each row are rebuilt by scanning the whole list once per row,
                    // so CurrList keeps the boxes in list order, and CurrList[0] is the row's
                    // first box in that order.
                    List<MPVSClass> CurrList = new List<MPVSClass>();
                    foreach (MPVSClass item in RightDownList)
                    {
                        if (item.MPVSRowNumber == i)
                        {
                            CurrList.Add(item);
                        }
                    }
                    // A box that is alone in its row is always that row's head.
                    if (CurrList.Count == 1)
                    {
                        CurrList[0].IsTheHeadPvCombiner = true;
                    }
                    if (CurrList.Count > 1)
                    {
                        // The strict less-than keeps the first box in list order when two boxes
                        // share the lowest X, so each multi-box row gets exactly one new head flag
                        // from this loop.
                        double MinX = 9999999;
                        MPVSClass MinMPVS = null;
                        foreach (MPVSClass item in CurrList)
                        {
                            if (item.MPVSLocation.X < MinX)
                            {
                                MinX = item.MPVSLocation.X;
                                MinMPVS = item;
                            }
                        }
                        MinMPVS.IsTheHeadPvCombiner = true;
                    }
                }
                #endregion

                #region 生成电缆
                // Each row is routed on its own. A one-box row builds a single cable from its box,
                // and a larger row builds one cable per box, head boxes included.
                for (int i = 1; i < CurrNum + 1; i++)
                {
                    List<MPVSClass> CurrList = new List<MPVSClass>();
                    foreach (MPVSClass item in RightDownList)
                    {
                        if (item.MPVSRowNumber == i)
                        {
                            CurrList.Add(item);
                        }
                    }
                    if (CurrList.Count == 1)
                    {
                        // Marking has already set this flag on the only box of every one-box row,
                        // so this test passes for each such row.
                        if (CurrList[0].IsTheHeadPvCombiner)
                        {
                            // CurrFindList becomes the ordered list of waypoints. CurrY and CurrX
                            // hold the last waypoint added, so each new match is measured from
                            // that waypoint and not from the start box.
                            List<MPVSClass> CurrFindList = new List<MPVSClass>();
                            double CurrY = CurrList[0].MPVSLocation.Y;
                            double CurrX = CurrList[0].MPVSLocation.X;
                            foreach (MPVSClass item in RightDownList)
                            {
                                // Only later rows are searched, so the chain can only use boxes
                                // that come after the start box in the list. The search is a
                                // single pass, and a box skipped as out of reach is not tried
                                // again after the reference moves. Example with RowDistance 8 and
                                // NextHorDistance 5: from (0,0), a row-2 box at (3,-6) is taken. A
                                // row-3 box at (6,-12) is then measured from (3,-6), with gaps 6
                                // and 3, and is taken too.
                                if (item.MPVSRowNumber > i)
                                {
                                    if (Math.Abs(item.MPVSLocation.Y - CurrY) < RowDistance && Math.Abs(item.MPVSLocation.X - CurrX) < NextHorDistance)
                                    {
                                        CurrFindList.Add(item);
                                        CurrY = item.MPVSLocation.Y;
                                        CurrX = item.MPVSLocation.X;
                                        // When the matched box is not a head, the first flagged
                                        // box of its row in list order is added right after it and
                                        // becomes the new reference. The outer scan then carries
                                        // on from where it was.
                                        if (!item.IsTheHeadPvCombiner)
                                        {
                                            foreach (MPVSClass item2 in RightDownList)
                                            {
                                                if (item2.MPVSRowNumber == item.MPVSRowNumber && item2.IsTheHeadPvCombiner)
                                                {
                                                    CurrFindList.Add(item2);
                                                    CurrY = item2.MPVSLocation.Y;
                                                    CurrX = item2.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            List<XYZ> CableXYZList = new List<XYZ>();
                            CableXYZList.Add(CurrList[0].MPVSLocation);
                            // CurrRowNumber tracks the highest row reached by the nearest-head
                            // search below, and that value carries over from one waypoint to the
                            // next.
                            int CurrRowNumber = CurrList[0].MPVSRowNumber;
                            // A box already within CenterDistance of MPVSLocation in X skips the
                            // walk and goes straight to the final leg.
                            if (Math.Abs(CableXYZList[CableXYZList.Count - 1].X - MPVSLocation.X) > CenterDistance)
                            {
                                XYZ CurrXYZ = CableXYZList[CableXYZList.Count - 1];
                                for (int k = 0; k < CurrFindList.Count; k++)
                                {
                                    // Each waypoint is moved to the Z of the current route point,
                                    // so the distance test compares positions in plan only.
                                    XYZ PvCombinerXYZ = new XYZ(CurrFindList[k].MPVSLocation.X, CurrFindList[k].MPVSLocation.Y, CurrXYZ.Z);
                                    // A waypoint within 1 unit of the current point is skipped,
                                    // for example one the route has already reached. The break
                                    // test further down runs only for waypoints that pass this
                                    // check.
                                    if (PvCombinerXYZ.DistanceTo(CurrXYZ) > 1)
                                    {
                                        // This block handles a waypoint to the right of the
                                        // current point. The two X tests are separate ifs, not
                                        // if/else, and the second one reads CurrXYZ after this
                                        // block has moved it, so one waypoint can run both blocks.
                                        // An equal X runs neither block.
                                        if (CurrXYZ.X < PvCombinerXYZ.X)
                                        {
                                            XYZ CurrCXYZ = XYZ.Zero;
                                            double CurrMinDis = 9999999;
                                            MPVSClass CurrMPVS = null;
                                            // The search finds the nearest head in CurrFindList
                                            // that lies in a row above CurrRowNumber and not in
                                            // the chain's last row. CurrRowNumber rises each time
                                            // a nearer candidate is taken, so the result depends
                                            // on list order. Example: with candidates in row 3 at
                                            // distance 10 and then row 2 at distance 5, row 3 is
                                            // taken first, and row 2 is then rejected because 2 is
                                            // not above 3.
                                            foreach (MPVSClass item in CurrFindList)
                                            {
                                                if (item.MPVSRowNumber > CurrRowNumber && item.IsTheHeadPvCombiner && (item.MPVSRowNumber != CurrFindList[CurrFindList.Count - 1].MPVSRowNumber))
                                                {
                                                    double CurrDis = item.MPVSLocation.DistanceTo(CurrXYZ);
                                                    if (CurrDis < CurrMinDis)
                                                    {
                                                        CurrRowNumber = item.MPVSRowNumber;
                                                        CurrMinDis = CurrDis;
                                                        CurrMPVS = item;
                                                        CurrCXYZ = item.MPVSLocation;
                                                    }
                                                }
                                            }
                                            // CurrCXYZ stays at XYZ.Zero when nothing matched, and
                                            // this test looks only at X. A head whose X is exactly
                                            // 0 is therefore handled as not found.
                                            if (CurrCXYZ.X != 0)
                                            {
                                                // The candidate head lies mostly above or below the
                                                // current point, because its X gap is smaller than
                                                // its Y gap.
                                                if (Math.Abs(CurrXYZ.X - CurrCXYZ.X) < Math.Abs(CurrXYZ.Y - CurrCXYZ.Y))
                                                {
                                                    // If the candidate is within CenterDistance of
                                                    // MPVSLocation in Y, the route moves straight to
                                                    // MPVSLocation.Y at its current X and does not visit
                                                    // the candidate.
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        // Otherwise the route goes along X to the
                                                        // candidate's X and then along Y onto the candidate.
                                                        // Example: current (0,0), candidate (2,-20),
                                                        // MPVSLocation.Y -50, CenterDistance 5. The gaps are
                                                        // 2 and 20, and the candidate is 30 from
                                                        // MPVSLocation in Y, so (2,0) and (2,-20) are added.
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    // The candidate lies mostly to the side. The near
                                                    // case is the same move to MPVSLocation.Y.
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        // Here the route goes along Y to the candidate's Y
                                                        // first and then along X onto it, which is the
                                                        // opposite order from the branch above.
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            // With no usable head, the cases compare the waypoint
                                            // itself with MPVSLocation and not with the current
                                            // point.
                                            if (CurrCXYZ.X == 0)
                                            {
                                                if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y)) //改点上一排和改点的Y相差为多，说明改防雷在排初
                                                {
                                                    // A waypoint within CenterDistance of MPVSLocation
                                                    // in Y sends the route straight to MPVSLocation.Y.
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        // Otherwise the route goes along X to the waypoint's
                                                        // X and then along Y onto the waypoint.
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    // The waypoint lies mostly to the side of
                                                    // MPVSLocation.
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        // Example: current (0,0), waypoint (10,-3),
                                                        // MPVSLocation (40,-5), CenterDistance 5. The X gap
                                                        // of 30 beats the Y gap of 2, and -3 is within 5 of
                                                        // -5, so only (0,-3) is added.
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {   //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        // Otherwise the route goes along Y to the waypoint's
                                                        // Y and then along X onto the waypoint.
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            // The newest point becomes the current point for the
                                            // leftward test below and for the next waypoint.
                                            CurrXYZ = CableXYZList[CableXYZList.Count - 1];
                                        }
                                        // This block handles a waypoint to the left and uses the
                                        // same head search. The near test on Y and the near test
                                        // on X are separate ifs here, so both can add a point.
                                        // Both points are built from the same CurrXYZ.
                                        if (CurrXYZ.X > PvCombinerXYZ.X)
                                        {
                                            XYZ CurrCXYZ = XYZ.Zero;
                                            double CurrMinDis = 9999999;
                                            MPVSClass CurrMPVS = null;
                                            foreach (MPVSClass item in CurrFindList)
                                            {
                                                if (item.MPVSRowNumber > CurrRowNumber && item.IsTheHeadPvCombiner && (item.MPVSRowNumber != CurrFindList[CurrFindList.Count - 1].MPVSRowNumber))
                                                {
                                                    double CurrDis = item.MPVSLocation.DistanceTo(CurrXYZ);
                                                    if (CurrDis < CurrMinDis)
                                                    {
                                                        CurrRowNumber = item.MPVSRowNumber;
                                                        CurrMinDis = CurrDis;
                                                        CurrMPVS = item;
                                                        CurrCXYZ = item.MPVSLocation;
                                                    }
                                                }
                                            }
                                            if (CurrCXYZ.X != 0)
                                            {
                                                if (Math.Abs(CurrXYZ.X - CurrCXYZ.X) < Math.Abs(CurrXYZ.Y - CurrCXYZ.Y))  //防雷汇流箱在排中
                                                {
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    // This test compares the waypoint's X, not the
                                                    // candidate's, with MPVSLocation.X. When it passes,
                                                    // the route jumps to MPVSLocation.X on its current
                                                    // Y.
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else   //防雷汇流箱在排尾
                                                {
                                                    // The candidate lies mostly to the side. The
                                                    // fallback goes along Y to the candidate's Y and
                                                    // then along X onto it.
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));//从电缆汇集点沿x轴方向生成到主汇流箱y轴方向
                                                    }
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));//从y轴方向连到主汇流箱
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            if (CurrCXYZ.X == 0)
                                            {
                                                // Example: current (30,0), waypoint (20,-6),
                                                // MPVSLocation (19,-40), CenterDistance 5. The X gap
                                                // of 1 is below the Y gap of 34, so this branch
                                                // runs. The Y test fails because the gap is 34, and
                                                // the X test passes because the gap is 1, so (19,0)
                                                // is added.
                                                if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y)) //改点上一排和改点的Y相差为多，说明改防雷在排初
                                                {
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    // The waypoint lies mostly to the side of
                                                    // MPVSLocation. A near Y adds a point at the
                                                    // waypoint's Y, and then the X test decides between
                                                    // a jump to MPVSLocation.X and the two-point move
                                                    // onto the waypoint.
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {   //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            // The current point moves on to the newest route point
                                            // before the break test.
                                            CurrXYZ = CableXYZList[CableXYZList.Count - 1];
                                        }
                                        // The walk stops as soon as the route's X is within
                                        // CenterDistance of MPVSLocation.X, even if waypoints
                                        // remain. In the example above, (19,0) stops it at once.
                                        if (Math.Abs(CableXYZList[CableXYZList.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            //把进入到主汇流箱底部x轴方向覆盖的电缆延长出来
                            XYZ TmpPoint = CableXYZList[CableXYZList.Count - 1];
                            // The final leg always ends with MPVSLocation itself. When
                            // MPVSLocation has the greater Y, both branches add the same corner
                            // (MPVSLocation.X, last Y), so the leg runs along X and then along Y.
                            if (MPVSLocation.Y > TmpPoint.Y)
                            {
                                if (Math.Abs(TmpPoint.X - MPVSLocation.X) > Math.Abs(TmpPoint.Y - MPVSLocation.Y))
                                {
                                    XYZ cutXYZ = new XYZ(MPVSLocation.X, TmpPoint.Y, TmpPoint.Z);
                                    CableXYZList.Add(cutXYZ);
                                    CableXYZList.Add(MPVSLocation);
                                }
                                else
                                {
                                    XYZ cutXYZ = new XYZ(MPVSLocation.X, TmpPoint.Y, TmpPoint.Z);
                                    CableXYZList.Add(cutXYZ);
                                    CableXYZList.Add(MPVSLocation);
                                }
                            }
                            else
                            {
                                // When MPVSLocation is at or below the last point, the larger gap
                                // is covered first. From (0,0) to (10,-3), the X gap of 10 beats
                                // 3, so (10,0) is added. From (0,0) to (2,-30), the corner (0,-30)
                                // is added instead.
                                if (Math.Abs(TmpPoint.X - MPVSLocation.X) > Math.Abs(TmpPoint.Y - MPVSLocation.Y))
                                {
                                    XYZ cutXYZ = new XYZ(MPVSLocation.X, TmpPoint.Y, TmpPoint.Z);
                                    CableXYZList.Add(cutXYZ);
                                    CableXYZList.Add(MPVSLocation);
                                }
                                else
                                {
                                    XYZ cutXYZ = new XYZ(TmpPoint.X, MPVSLocation.Y, TmpPoint.Z);
                                    CableXYZList.Add(cutXYZ);
                                    CableXYZList.Add(MPVSLocation);
                                }
                            }

                            // The cable name comes from the first four characters of the row's
                            // only box. Substring throws if that code is shorter than four
                            // characters.
                            string name = "Cable_" + CurrList[0].MPVSCode.Substring(0, 4);
                            // CaculateDepth receives the plan route along with the CableDepth and
                            // MinestDistance members. Its result and the plan route both go to
                            // CreateRfaLine under this name.
                            List<XYZ> CableXYZListNew = CaculateDepth(Revit_Doc, CableXYZList, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, name, CableXYZList, CableXYZListNew);
                        }
                    }
                    // Every box in a larger row gets its own cable and its own waypoint chain,
                    // built from scratch for each box.
                    if (CurrList.Count > 1)
                    {
                        foreach (MPVSClass itemptr in CurrList)
                        {
                            List<MPVSClass> CurrFindList = new List<MPVSClass>();
                            // CurrY and CurrX stay at this box's own position even when the row
                            // head is added first. Heads in later rows are therefore measured from
                            // this box and not from the head.
                            double CurrY = itemptr.MPVSLocation.Y;
                            double CurrX = itemptr.MPVSLocation.X;
                            if (!itemptr.IsTheHeadPvCombiner)
                            {
                                // For a box that is not the head, the row's head is used as the
                                // first waypoint. The route goes there before looking at other
                                // rows.
                                CurrFindList.Add(CurrList.Find(m => m.IsTheHeadPvCombiner));//找本排的的头汇流箱必须要遍历
                            }
                            foreach (MPVSClass item in RightDownList)
                            {
                                //找下一个头汇流箱一定是上一个头汇流箱右移一个汇流箱担当但是不能保证下移的距离就是一个RowDistance，因此需要一定的偏差
                                if (item.MPVSRowNumber > i && item.IsTheHeadPvCombiner)
                                {
                                    // This is the same one-pass chaining as in the one-box case,
                                    // but only heads can match, and a match never pulls in another
                                    // box of its row.
                                    if (Math.Abs(item.MPVSLocation.Y - CurrY) < RowDistance && Math.Abs(item.MPVSLocation.X - CurrX) < NextHorDistance)
                                    {
                                        CurrFindList.Add(item);
                                        CurrY = item.MPVSLocation.Y;
                                        CurrX = item.MPVSLocation.X;
                                    }
                                }
                            }
                            // The list can be empty only for the head box, because a non-head box
                            // already holds its row head. The fallback runs only when the row's
                            // first box in list order is out of reach of MPVSLocation, with a Y
                            // gap above RowDistance or an X gap above NextHorDistance.
                            if (CurrFindList.Count == 0)
                            {  //如果每排最后一个是头汇流箱则在之前的比对中可以找到下排的头汇流箱
                               //否则需要重新比对，找到下排头汇流箱
                                if (Math.Abs(CurrList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(CurrList[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                                {
                                    //找到开头低一排的头，如果没有低一排的头汇流箱，那么无需生成汇流箱
                                    foreach (MPVSClass item in RightDownList)
                                    {
                                        //仅判断下一排
                                        if (item.MPVSRowNumber == i - 1 && item.IsTheHeadPvCombiner)
                                        {
                                            //为了保证以只移动一个的情况下还能找到上排头部，相似度放大到20,Math.Abs(item.MPVSLocation.X - CurrX)相似度不好精确确定调节至高位安全13-03-2019
                                            if (Math.Abs(item.MPVSLocation.Y - CurrY) < 20 && Math.Abs(item.MPVSLocation.X - CurrX) < NextHorDistance)
                                            {
                                                // Only the first matching head in row i-1 is taken,
                                                // and the scan stops there.
                                                CurrFindList.Add(item);
                                                CurrY = item.MPVSLocation.Y;
                                                CurrX = item.MPVSLocation.X;
                                                break;
                                            }
                                        }
                                    }
                                    // If no head is found in the row before (always the case for
                                    // row 1, since rows start at 1), the chain stays empty and the
                                    // route is only the final leg.
                                    if (CurrFindList.Count > 0)
                                    {
                                        // The chain continues from the earlier-row head. Its test
                                        // for a higher row includes row i, so this box itself can
                                        // join the chain. The walk later skips it because it lies
                                        // within 1 unit of the start point.
                                        CurrY = CurrFindList[0].MPVSLocation.Y;
                                        CurrX = CurrFindList[0].MPVSLocation.X;
                                        //寻找下排头汇流箱,
                                        foreach (MPVSClass item in RightDownList)
                                        {
                                            //仅判断下一排
                                            if (item.MPVSRowNumber > CurrFindList[0].MPVSRowNumber && item.IsTheHeadPvCombiner)
                                            {
                                                //只找离得最近的，相似度不得大于RowDistance距离，如果
                                                if (Math.Abs(item.MPVSLocation.Y - CurrY) < RowDistance && Math.Abs(item.MPVSLocation.X - CurrX) < NextHorDistance)
                                                {
                                                    CurrFindList.Add(item);
                                                    CurrY = item.MPVSLocation.Y;
                                                    CurrX = item.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            List<XYZ> CableXYZList = new List<XYZ>();
                            CableXYZList.Add(itemptr.MPVSLocation);
                            // CurrRowNumber starts at this box's row, so the nearest-head search
                            // can never pick the earlier-row head that the fallback put at the
                            // front of the chain.
                            int CurrRowNumber = itemptr.MPVSRowNumber;
                            if (Math.Abs(CableXYZList[CableXYZList.Count - 1].X - MPVSLocation.X) > CenterDistance)
                            {
                                XYZ CurrXYZ = CableXYZList[CableXYZList.Count - 1];
                                for (int k = 0; k < CurrFindList.Count; k++)
                                {
                                    XYZ PvCombinerXYZ = new XYZ(CurrFindList[k].MPVSLocation.X, CurrFindList[k].MPVSLocation.Y, CurrXYZ.Z);
                                    if (PvCombinerXYZ.DistanceTo(CurrXYZ) > 1)
                                    {
                                        // The walk repeats the one-box case with the separate-if
                                        // and if/else patterns swapped. Here the rightward block
                                        // keeps separate near tests on Y and on X, and the
                                        // leftward block uses if/else.
                                        if (CurrXYZ.X < PvCombinerXYZ.X)
                                        {
                                            XYZ CurrCXYZ = XYZ.Zero;
                                            double CurrMinDis = 9999999;
                                            MPVSClass CurrMPVS = null;
                                            foreach (MPVSClass item in CurrFindList)
                                            {
                                                if (item.MPVSRowNumber > CurrRowNumber && item.IsTheHeadPvCombiner && (item.MPVSRowNumber != CurrFindList[CurrFindList.Count - 1].MPVSRowNumber))
                                                {
                                                    double CurrDis = item.MPVSLocation.DistanceTo(CurrXYZ);
                                                    if (CurrDis < CurrMinDis)
                                                    {
                                                        CurrRowNumber = item.MPVSRowNumber;
                                                        CurrMinDis = CurrDis;
                                                        CurrMPVS = item;
                                                        CurrCXYZ = item.MPVSLocation;
                                                    }
                                                }
                                            }
                                            if (CurrCXYZ.X != 0)
                                            {
                                                // When both the Y test and the X test below pass,
                                                // the route gets (CurrX, MPVSLocation.Y) and then
                                                // (MPVSLocation.X, CurrY). Both points are built
                                                // from the same CurrXYZ.
                                                if (Math.Abs(CurrXYZ.X - CurrCXYZ.X) < Math.Abs(CurrXYZ.Y - CurrCXYZ.Y))
                                                {
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }

                                                    // This test compares the waypoint's X, not the
                                                    // candidate's, with MPVSLocation.X.
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else   //防雷汇流箱在排尾
                                                {
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            // The no-head cases compare the waypoint with
                                            // MPVSLocation, with the same separate Y and X tests
                                            // as the found case above.
                                            if (CurrCXYZ.X == 0)
                                            {
                                                if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y)) //改点上一排和改点的Y相差为多，说明改防雷在排初
                                                {
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    // The waypoint lies mostly to the side of
                                                    // MPVSLocation. A near Y adds a point at the
                                                    // waypoint's Y at the current X, and the X test then
                                                    // adds either a jump to MPVSLocation.X or the
                                                    // two-point move onto the waypoint.
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(MPVSLocation.X, CurrXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {   //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            CurrXYZ = CableXYZList[CableXYZList.Count - 1];
                                        }
                                        // The leftward block takes a near Y as the only move, and
                                        // otherwise makes a two-point move onto the candidate or
                                        // waypoint.
                                        if (CurrXYZ.X > PvCombinerXYZ.X)
                                        {
                                            XYZ CurrCXYZ = XYZ.Zero;
                                            double CurrMinDis = 9999999;
                                            MPVSClass CurrMPVS = null;
                                            foreach (MPVSClass item in CurrFindList)
                                            {
                                                if (item.MPVSRowNumber > CurrRowNumber && item.IsTheHeadPvCombiner && (item.MPVSRowNumber != CurrFindList[CurrFindList.Count - 1].MPVSRowNumber))
                                                {
                                                    double CurrDis = item.MPVSLocation.DistanceTo(CurrXYZ);
                                                    if (CurrDis < CurrMinDis)
                                                    {
                                                        CurrRowNumber = item.MPVSRowNumber;
                                                        CurrMinDis = CurrDis;
                                                        CurrMPVS = item;
                                                        CurrCXYZ = item.MPVSLocation;
                                                    }
                                                }
                                            }
                                            if (CurrCXYZ.X != 0)
                                            {
                                                if (Math.Abs(CurrXYZ.X - CurrCXYZ.X) < Math.Abs(CurrXYZ.Y - CurrCXYZ.Y))  //防雷汇流箱在排中
                                                {

                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else   //防雷汇流箱在排尾
                                                {
                                                    if (Math.Abs(CurrCXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));//从电缆汇集点沿x轴方向生成到主汇流箱y轴方向
                                                        CableXYZList.Add(new XYZ(CurrCXYZ.X, CurrCXYZ.Y, CurrXYZ.Z));//从y轴方向连到主汇流箱
                                                    }
                                                }
                                            }
                                            if (CurrCXYZ.X == 0)
                                            {
                                                if (Math.Abs(PvCombinerXYZ.X - MPVSLocation.X) < Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y)) //改点上一排和改点的Y相差为多，说明改防雷在排初
                                                {
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, MPVSLocation.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {  //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, CurrXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(PvCombinerXYZ.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                    else
                                                    {   //可能从主汇流箱上方接入到电缆上然后从主汇流箱下方接出进入管廊，需要判断是否要连接到主汇流箱上方
                                                        CableXYZList.Add(new XYZ(CurrXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                        CableXYZList.Add(new XYZ(PvCombinerXYZ.X, PvCombinerXYZ.Y, CurrXYZ.Z));
                                                    }
                                                }
                                            }
                                            // The newest point becomes current before the break
                                            // test and the next waypoint.
                                            CurrXYZ = CableXYZList[CableXYZList.Count - 1];
                                        }
                                        // As in the one-box case, reaching MPVSLocation.X within
                                        // CenterDistance ends the walk.
                                        if (Math.Abs(CableXYZList[CableXYZList.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            //把进入到主汇流箱底部x轴方向覆盖的电缆延长出来
                            XYZ TmpPoint = CableXYZList[CableXYZList.Count - 1];
                            // Both branches add the same corner (MPVSLocation.X, last Y), so this
                            // final leg always runs along X and then along Y to MPVSLocation,
                            // whichever gap is larger.
                            if (Math.Abs(TmpPoint.X - MPVSLocation.X) > Math.Abs(TmpPoint.Y - MPVSLocation.Y))
                            {
                                XYZ cutXYZ = new XYZ(MPVSLocation.X, TmpPoint.Y, TmpPoint.Z);
                                CableXYZList.Add(cutXYZ);
                                CableXYZList.Add(MPVSLocation);
                            }
                            else
                            {
                                XYZ cutXYZ = new XYZ(MPVSLocation.X, TmpPoint.Y, TmpPoint.Z);
                                CableXYZList.Add(cutXYZ);
                                CableXYZList.Add(MPVSLocation);
                            }
                            // The name uses the first four characters of the code. Substring
                            // throws if MPVSCode is shorter than 4 characters.
                            string name = "Cable_" + itemptr.MPVSCode.Substring(0, 4);
                            // There is one CaculateDepth and CreateRfaLine call per box. Boxes
                            // whose codes share their first four characters produce cables with
                            // the same name.
                            List<XYZ> CableXYZListNew = CaculateDepth(Revit_Doc, CableXYZList, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, name, CableXYZList, CableXYZListNew);
                        }
                    }
                }
                #endregion

            }
        }
        #endregion
    }
    #endregion
}

/*
 * Builds one cable route from each entry of the RightDownList field to the point MPVSLocation, and
 * hands each route to CaculateDepth and CreateRfaLine to be drawn in the Revit document. The steps
 * must run in this order, because route building reads both MPVSRowNumber and IsTheHeadPvCombiner.
 * First, entries are grouped into numbered rows by their Y values, in list order. Next, the entry
 * with the smallest X in each row is marked as its head. Last, each route starts at an entry and
 * follows a chain of heads in later rows, turned into axis-aligned vertices by elbow points, and a
 * closing leg reaches MPVSLocation. Row numbers and head flags are written onto the shared
 * MPVSClass objects; flags are only ever set to true here, so marks from an earlier call stay.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PridaLor
{
    partial class ModuleAutoCreateCable : IExternalCommand
    {
        #region 功能函数
        /// <summary>
        /// 根据排数和列数生成阵列桥架
        /// </summary>
        private void NewDealRightDownListArray(Document Revit_Doc, double RowDistance, double ColDistance,XYZ MPVSLocation,double CenterDistance, string invertername, List<DirectShape> pvModules,double NextHorDistance)
        {
            // Nothing is drawn when pvModules is empty. Otherwise the rows and cables come from
            // the RightDownList field, not from pvModules.
            if (pvModules.Count>0)
            {
                #region 为右下数组分配行数与列数，行序号从下往上数,列序号从右往左数MPVSRowNumber;
                // The first combiner always opens row 1.
                double CompY = 0.0;
                // After the loop, indexRow equals the number of rows found, so the later passes
                // run i from 1 to indexRow inclusive.
                int indexRow = 0;
                //第一步遍历右下数组，标记每一个组件集线器的rowNumber;
                foreach (var mpvs in RightDownList)
                {
                    // A new row starts when Y jumps by more than half of RowMinestDistance. For
                    // example, with RowMinestDistance 10 the threshold is 5: Ys 100, 103, 120 give
                    // rows 1, 1, 2. Row numbers follow list order, not sorted Y.
                    if (indexRow == 0 || Math.Abs(mpvs.MPVSLocation.Y - CompY) > RowMinestDistance / 2.0)
                    {
                        CompY = mpvs.MPVSLocation.Y;
                        indexRow++;
                        mpvs.MPVSRowNumber = indexRow;
                    }
                    else
                    {
                        // Because CompY also moves inside a row, rows can drift. With the
                        // threshold 5, Ys 100, 104, 108, 112 all land in row 1, even though the
                        // first and last differ by 12.
                        mpvs.MPVSRowNumber = indexRow;
                        CompY = mpvs.MPVSLocation.Y;
                    }
                }
                //一遍遍历所有组件，找到在一行上的最往右的组件，设置组件为排头，IsTheHeadPvCombiner=true;，排头没有往右走的必要，直接往下走
                for (int i = 1; i < indexRow + 1; i++)
                {
                    // First pass: gather the row's entries so its head can be chosen.
                    List<MPVSClass> AllPvMPVSinthisRow = new List<MPVSClass>();
                    foreach (var mpvs in RightDownList)
                    {
                        if (mpvs.MPVSRowNumber == i)
                        {
                            AllPvMPVSinthisRow.Add(mpvs);
                        }
                    }
                    //开始计算,如果只存在一个组件，只需要从这个组件往下走
                    if (AllPvMPVSinthisRow.Count == 1)
                    {
                        // A lone entry is its own head; later passes route it without first
                        // joining another entry of its row.
                        AllPvMPVSinthisRow[0].IsTheHeadPvCombiner = true;//看排头往下走即可，无须往右走，
                    }
                    //如果在Y方向大于一个，寻找最右边的横坐标，得到该排头后，要往右走； 必须得这些组件中X最小
                    if (AllPvMPVSinthisRow.Count > 1)
                    {
                        // The head is the entry with the smallest X. The comparison is strict, so
                        // on equal X the entry earliest in RightDownList wins.
                        double MinVX = 9999999;
                        MPVSClass MinMPVS = null;
                        foreach (MPVSClass mpvs in AllPvMPVSinthisRow)
                        {
                            if (mpvs.MPVSLocation.X < MinVX)
                            {
                                MinVX = mpvs.MPVSLocation.X;
                                MinMPVS = mpvs;
                            }
                        }
                        MinMPVS.IsTheHeadPvCombiner = true;
                    }
                }
                #endregion
                //遍历右下数组的排头,开始插电缆线
                #region 插入电缆线
                for (int i = 1; i < indexRow + 1; i++)
                {
                    // Second pass: the row membership is gathered again, now with every head
                    // already marked, because chaining below looks at heads of later rows.
                    List<MPVSClass> AllPvMPVSinthisRow = new List<MPVSClass>();
                    foreach (var mpvs in RightDownList)
                    {
                        if (mpvs.MPVSRowNumber == i)
                        {
                            AllPvMPVSinthisRow.Add(mpvs);
                        }
                    }
                    //开始计算,如果只存在一个组件，只需要从这个组件往下走，所以不需要找右边的集线器
                    if (AllPvMPVSinthisRow.Count == 1)
                    {
                        //看排头往下走即可，无须往右走，
                        if (AllPvMPVSinthisRow[0].IsTheHeadPvCombiner == true)
                        {
                            #region 找到最右边的排头集线器
                            // NextRowList becomes the ordered chain of later-row entries this
                            // route steps through.
                            List<MPVSClass> NextRowList = new List<MPVSClass>();
                            // nextCompY and nextCompX are the reference point each candidate is
                            // measured from; they move to every accepted link.
                            double nextCompY = AllPvMPVSinthisRow[0].MPVSLocation.Y;
                            double nextCompX = AllPvMPVSinthisRow[0].MPVSLocation.X;
                            foreach (MPVSClass mPVS in RightDownList)
                            {
                                // Candidates are scanned in RightDownList order, so an entry
                                // listed before the current reference can be accepted before one
                                // listed after it.
                                if (mPVS.MPVSRowNumber > i)
                                {
                                    #region 如果x y坐标只比当前对象小20，放入到容器中
                                    // A candidate joins when it is within RowDistance in Y and
                                    // NextHorDistance in X of the reference. For example, with
                                    // RowDistance 30 and NextHorDistance 15, from (100,200) the
                                    // point (108,180) is accepted, and (108,180) becomes the new
                                    // reference.
                                    if (Math.Abs(mPVS.MPVSLocation.Y - nextCompY) < RowDistance && Math.Abs(mPVS.MPVSLocation.X - nextCompX) < NextHorDistance)
                                    {
                                        NextRowList.Add(mPVS);
                                        nextCompY = mPVS.MPVSLocation.Y;
                                        nextCompX = mPVS.MPVSLocation.X;
                                        #region 加入该行排头组件
                                        // When the accepted entry is not its row's head, that
                                        // row's head is appended right after it and becomes the
                                        // reference, so the chain goes on from the head. The head
                                        // can also be accepted again when the scan reaches it, so
                                        // an entry may appear twice.
                                        if (!mPVS.IsTheHeadPvCombiner)
                                        {
                                            foreach (MPVSClass mpvsHeader in RightDownList)
                                            {
                                                if (mpvsHeader.MPVSRowNumber == mPVS.MPVSRowNumber && mpvsHeader.IsTheHeadPvCombiner)
                                                {
                                                    NextRowList.Add(mpvsHeader);
                                                    nextCompY = mpvsHeader.MPVSLocation.Y;
                                                    nextCompX = mpvsHeader.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }
                                        #endregion

                                    }
                                    #endregion
                                }
                            }

                            #endregion
                            #region 开始将数组LIST里面每一个元素，作为线段的定点
                            // cablelines collects the route vertices, starting at the entry
                            // itself; every added vertex keeps that entry's Z.
                            List<XYZ> cablelines = new List<XYZ>();
                            cablelines.Add(AllPvMPVSinthisRow[0].MPVSLocation);
                            // indexRowOfKeyHeader is the row of the last head used as an elbow
                            // target. Only heads in higher rows can be chosen next.
                            int indexRowOfKeyHeader = AllPvMPVSinthisRow[0].MPVSRowNumber;
                            // A start already within CenterDistance of the target in X skips the
                            // stepping and goes straight to the closing leg.
                            if (Math.Abs(cablelines[cablelines.Count-1].X -MPVSLocation.X)>CenterDistance)
                            {
                                for (int cableRow = 0; cableRow < NextRowList.Count; cableRow++)
                                {
                                    XYZ mpvsArray = cablelines[cablelines.Count - 1];
                                    // The next chain entry is flattened to the current vertex's Z,
                                    // so DistanceTo and the elbow tests compare plan positions
                                    // only.
                                    XYZ mpvs = new XYZ(NextRowList[cableRow].MPVSLocation.X, NextRowList[cableRow].MPVSLocation.Y, mpvsArray.Z);
                                    // Chain entries within one unit of the last vertex are
                                    // skipped, and no elbow is added for them.
                                    if (mpvs.DistanceTo(cablelines[cablelines.Count - 1]) > 1)
                                    {
                                        XYZ nearestLocation = XYZ.Zero;
                                        double minDistance = 9999999;
                                        MPVSClass thenearestMPVS = null;
                                        foreach (MPVSClass mc in NextRowList)
                                        {
                                            // While it searches, indexRowOfKeyHeader is raised to
                                            // each better candidate's row, so a later candidate
                                            // must sit in a still-higher row to replace it. The
                                            // raised value carries into the next step, so heads
                                            // already passed are not picked again.
                                            if (mc.MPVSRowNumber > indexRowOfKeyHeader && mc.IsTheHeadPvCombiner)
                                            {
                                                double distance = mc.MPVSLocation.DistanceTo(mpvsArray);
                                                if (distance < minDistance)
                                                {
                                                    indexRowOfKeyHeader = mc.MPVSRowNumber;
                                                    minDistance = distance;
                                                    thenearestMPVS = mc;
                                                    nearestLocation = mc.MPVSLocation;
                                                }
                                            }
                                        }
                                        // nearestLocation stays XYZ.Zero when no head qualifies,
                                        // and X equal to zero is read as "none found". A head
                                        // located exactly at X = 0 therefore counts as not found.
                                        if (nearestLocation.X!=0)
                                        {
                                            #region 不相等
                                            // The elbow is chosen by the larger offset. From
                                            // (100,200) to a nearest head at (104,160), |dx| 4 <
                                            // |dy| 40, so this branch runs. If 160 is not within
                                            // CenterDistance of the target Y, it adds (104,200)
                                            // and then (104,160).
                                            if (Math.Abs(mpvsArray.X - nearestLocation.X) < Math.Abs(mpvsArray.Y - nearestLocation.Y))
                                            {
                                                //两值差值的绝对值：若横坐标差值的绝对值值小于纵坐标差值的绝对值值
                                                //创建距离：两个元素<点>的距离
                                                if (Math.Abs(nearestLocation.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // Near the target's Y, the route drops straight to
                                                    // that Y at its current X and does not visit the
                                                    // head.
                                                    cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                }
                                                else
                                                {
                                                    cablelines.Add(new XYZ(nearestLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                    cablelines.Add(new XYZ(nearestLocation.X, nearestLocation.Y, mpvsArray.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(nearestLocation.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                }
                                                else
                                                {
                                                    // For a mostly horizontal offset, Y is matched
                                                    // first. From (100,200) to (60,190), |dx| 40 > |dy|
                                                    // 10, so it adds (100,190) and then (60,190).
                                                    cablelines.Add(new XYZ(mpvsArray.X, nearestLocation.Y, mpvsArray.Z));
                                                    cablelines.Add(new XYZ(nearestLocation.X, nearestLocation.Y, mpvsArray.Z));
                                                }
                                            }
                                            #endregion
                                        }
                                        else if (nearestLocation.X == 0)
                                        {
                                            #region 如果不在列表中
                                            // With no qualifying head, the next chain entry mpvs
                                            // is the target instead. The direction test here
                                            // compares mpvs with MPVSLocation rather than with the
                                            // current vertex.
                                            if (Math.Abs(mpvs.X - MPVSLocation.X) < Math.Abs(mpvs.Y - MPVSLocation.Y))
                                            {
                                                //两值差值的绝对值：若横坐标差值的绝对值值小于纵坐标差值的绝对值值
                                                //创建距离：两个元素<点>的距离
                                                if (Math.Abs(mpvs.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                }
                                                else
                                                {
                                                    cablelines.Add(new XYZ(mpvs.X, mpvsArray.Y, mpvsArray.Z));
                                                    cablelines.Add(new XYZ(mpvs.X, mpvs.Y, mpvsArray.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(mpvs.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // In this branch both cases first move to mpvs's Y
                                                    // at the current X; only when mpvs is far from the
                                                    // target Y is a second vertex added at mpvs itself.
                                                    cablelines.Add(new XYZ(mpvsArray.X, mpvs.Y, mpvsArray.Z));
                                                }
                                                else
                                                {
                                                    cablelines.Add(new XYZ(mpvsArray.X, mpvs.Y, mpvsArray.Z));
                                                    cablelines.Add(new XYZ(mpvs.X, mpvs.Y, mpvsArray.Z));
                                                }
                                            }
                                            #endregion
                                        }
                                        mpvsArray = cablelines[cablelines.Count - 1];
                                        // Stepping ends once the last vertex is within
                                        // CenterDistance of the target in X; any remaining chain
                                        // entries are ignored.
                                        if (Math.Abs(cablelines[cablelines.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }

                                }
                            }


                            // The closing leg always ends exactly at MPVSLocation, whatever vertex
                            // the stepping stopped on.
                            XYZ mpvsArray1 = cablelines[cablelines.Count - 1];
                            #region 加入到最下面的组件之间的线段
                            // When the target lies above the last vertex, both branches add the
                            // same points: across to the target X at the current Y, then to the
                            // target.
                            if (MPVSLocation.Y > mpvsArray1.Y)
                            {
                                if (Math.Abs(mpvsArray1.X - MPVSLocation.X) > Math.Abs(mpvsArray1.Y - MPVSLocation.Y))
                                {
                                    cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray1.Y, mpvsArray1.Z));
                                    cablelines.Add(MPVSLocation);
                                }
                                else
                                {
                                    cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray1.Y, mpvsArray1.Z));
                                    cablelines.Add(MPVSLocation);
                                }
                            }
                            else
                            {
                                if (Math.Abs(mpvsArray1.X- MPVSLocation.X) > Math.Abs(mpvsArray1.Y - MPVSLocation.Y))
                                {
                                    cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray1.Y, mpvsArray1.Z));
                                    cablelines.Add(MPVSLocation);
                                }
                                else
                                {
                                    // Otherwise, a mostly vertical offset goes down first. From
                                    // (10,50) to a target at (0,0), |dx| 10 < |dy| 50, so it adds
                                    // (10,0) and then (0,0).
                                    cablelines.Add(new XYZ(mpvsArray1.X, MPVSLocation.Y, mpvsArray1.Z));
                                    cablelines.Add(MPVSLocation);
                                }
                            }
                            #endregion
                            #endregion
                            #region 开始创建模型线
                            // Substring(0, 4) throws ArgumentOutOfRangeException when MPVSCode has
                            // fewer than four characters. Entries whose codes share those four
                            // characters get the same cable name.
                            string mycable = "Cable_" + AllPvMPVSinthisRow[0].MPVSCode.Substring(0, 4);
                            // CaculateDepth takes the vertex list together with the CableDepth and
                            // MinestDistance fields. CreateRfaLine receives both the vertex list
                            // and that result, and creates the element in Revit_Doc.
                            List<XYZ> cablelineandfinallydepth = CaculateDepth(Revit_Doc, cablelines, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, mycable, cablelines, cablelineandfinallydepth);
                            #endregion
                        }
                    }
                    //如果在Y方向大于一个，从最右边的组件往下走，在最下面的组件处往左走；
                    if (AllPvMPVSinthisRow.Count > 1)
                    {
                        // In a row of several entries, every entry, head or not, gets its own
                        // cable, so a row of n entries produces n cables.
                        for (int j = 0; j < AllPvMPVSinthisRow.Count; j++)
                        {
                            //开始插入电缆,开始创建线段，逐个组件往下走，
                            #region 找到最右边排头集线器，往右走，放在一个容器里面;每个row只有一个集线器
                            List<MPVSClass> NextRowList = new List<MPVSClass>();
                            // The reference starts at this entry's own position even when the row
                            // head is put in front, so the first tolerance test is measured from
                            // this entry, not from the head.
                            double nextCompY = AllPvMPVSinthisRow[j].MPVSLocation.Y;
                            double nextCompX = AllPvMPVSinthisRow[j].MPVSLocation.X;
                            // A non-head combiner first heads for the head of its own row.
                            if (AllPvMPVSinthisRow[j].IsTheHeadPvCombiner==false)
                            {
                                // The first pass always marks a head in a row of more than one
                                // entry, so Find returns an entry here. Every non-head route
                                // therefore starts by stepping toward its head.
                                NextRowList.Add(AllPvMPVSinthisRow.Find(m => m.IsTheHeadPvCombiner));
                            }
                            foreach (MPVSClass mPVS in RightDownList)
                            {
                                // Unlike the single-entry case, only heads of later rows can join
                                // this chain; non-head entries are never added.
                                if (mPVS.MPVSRowNumber > i && mPVS.IsTheHeadPvCombiner)
                                {
                                    #region x,y坐标只比当前对象小20，放入到容器中
                                    if (Math.Abs(mPVS.MPVSLocation.Y - nextCompY) < RowDistance && Math.Abs(mPVS.MPVSLocation.X - nextCompX) < NextHorDistance)
                                    {
                                        NextRowList.Add(mPVS);
                                        nextCompY = mPVS.MPVSLocation.Y;
                                        nextCompX = mPVS.MPVSLocation.X;
                                    }
                                    #endregion
                                }
                            }
                            //如果前一排并未遍历到x轴方向的离的较进的组件。则会跳过中间的组件
                            if (NextRowList.Count==0)
                            {
                                // NextRowList can only be empty here when this entry is the head
                                // and no later head was within tolerance. The distance test uses
                                // the row's first entry, which need not be this head.
                                if (Math.Abs(AllPvMPVSinthisRow[0].MPVSLocation.Y-MPVSLocation.Y)>RowDistance 
                                    || Math.Abs(AllPvMPVSinthisRow[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                                {
		                                        // The fallback looks one row back: the first head of
		                                        // row i-1 in list order whose position passes the
		                                        // test is taken. In row 1 no row 0 exists, so
		                                        // nothing is found and the chain stays empty.
		                                        foreach (MPVSClass mPVS in RightDownList)
		                                        {
		                                            if (mPVS.MPVSRowNumber == i-1 && mPVS.IsTheHeadPvCombiner)
		                                            {
		                                                #region x,y坐标只比当前对象小20，放入到容器中
		                                                // The Y tolerance here is the fixed value 20, not
		                                                // RowDistance, while the X tolerance stays
		                                                // NextHorDistance.
		                                                if (Math.Abs(mPVS.MPVSLocation.Y - nextCompY) < 20 && Math.Abs(mPVS.MPVSLocation.X - nextCompX) < NextHorDistance)
		                                                {
	                                                        NextRowList.Add(mPVS);
	                                                        nextCompY = mPVS.MPVSLocation.Y;
	                                                        nextCompX = mPVS.MPVSLocation.X;
	                                                        break;
		                                                }
		                                                #endregion
		                                            }
		                                        }
		                                        // The chain is then rebuilt onward from that earlier
		                                        // head, which becomes the reference in place of this
		                                        // entry.
		                                        if (NextRowList.Count>0)
                                                {
                                                    nextCompY = NextRowList[0].MPVSLocation.Y;
                                                    nextCompX = NextRowList[0].MPVSLocation.X;
                                                    foreach (MPVSClass mPVS in RightDownList)
                                                    {
                                                        // Rows after the earlier head's row include row i,
                                                        // so the current head itself can join this chain
                                                        // when it lies within tolerance.
                                                        if (mPVS.MPVSRowNumber > NextRowList[0].MPVSRowNumber && mPVS.IsTheHeadPvCombiner)
                                                        {
                                                            #region x,y坐标只比当前对象小20，放入到容器中
                                                            if (Math.Abs(mPVS.MPVSLocation.Y - nextCompY) < RowDistance && Math.Abs(mPVS.MPVSLocation.X - nextCompX) < NextHorDistance)
                                                            {
                                                                NextRowList.Add(mPVS);
                                                                nextCompY = mPVS.MPVSLocation.Y;
                                                                nextCompX = mPVS.MPVSLocation.X;
                                                            }
                                                            #endregion
                                                        }
                                                    }
                                                }

                                }

                            }
                            #endregion
                            #region 开始将数组LIST里面每一个元素，作为线段的定点
                            // The vertex list starts at this entry; for a non-head entry, the
                            // first chain link is its own row head.
                            List<XYZ> cablelines = new List<XYZ>();
                            cablelines.Add(AllPvMPVSinthisRow[j].MPVSLocation);
                            int indexRowOfKeyHeader = AllPvMPVSinthisRow[j].MPVSRowNumber;
                            // As with single rows, an entry already within CenterDistance of the
                            // target in X gets only the closing leg.
                            if (Math.Abs(cablelines[cablelines.Count - 1].X - MPVSLocation.X) > CenterDistance)
                            {
                                for (int cableRow = 0; cableRow < NextRowList.Count; cableRow++)
                                {
                                    XYZ mpvsArray = cablelines[cablelines.Count - 1];
                                    XYZ mpvs = new XYZ(NextRowList[cableRow].MPVSLocation.X, NextRowList[cableRow].MPVSLocation.Y, mpvsArray.Z);
                                    // Chain entries within one unit of the last vertex are passed
                                    // over without adding vertices.
                                    if (mpvs.DistanceTo(mpvsArray) > 1)
                                    {
                                        // Elbows are handled by side: this block runs when the
                                        // vertex lies left of the next chain entry, the block at
                                        // 452 when it lies right of it. Equal X runs neither
                                        // block.
                                        if (mpvsArray.X < mpvs.X)
                                        {
                                            XYZ nearestLocation = XYZ.Zero;
                                            double minDistance = 9999999;
                                            MPVSClass thenearestMPVS = null;
                                            foreach (MPVSClass mc in NextRowList)
                                            {
                                                // Candidates in the same row as the last chain entry
                                                // are excluded, so the final link is never an elbow
                                                // target. If that removes every candidate, the
                                                // no-head fallback below applies.
                                                if (mc.MPVSRowNumber > indexRowOfKeyHeader && mc.IsTheHeadPvCombiner&& mc.MPVSRowNumber != NextRowList[NextRowList.Count - 1].MPVSRowNumber)
                                                {
                                                    double distance = mc.MPVSLocation.DistanceTo(mpvsArray);
                                                    if (distance < minDistance)
                                                    {
                                                        indexRowOfKeyHeader = mc.MPVSRowNumber;
                                                        minDistance = distance;
                                                        thenearestMPVS = mc;
                                                        nearestLocation = mc.MPVSLocation;
                                                    }
                                                }
                                            }
                                            // The same zero-X check as in single rows: a head
                                            // found at X = 0 is handled as if none was found.
                                            if (nearestLocation.X != 0)
                                            {
                                                #region 不等于0,从列表中找到
                                                if (Math.Abs(mpvsArray.X - nearestLocation.X) < Math.Abs(mpvsArray.Y - nearestLocation.Y))
                                                {
                                                    //两值差值的绝对值：若横坐标差值的绝对值值小于纵坐标差值的绝对值值
                                                    //创建距离：两个元素<点>的距离
                                                    if (Math.Abs(nearestLocation.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                    }
                                                    //这里还要判断X坐标值的大小：
                                                    else if (Math.Abs(mpvs.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        // If the next chain entry is already within
                                                        // CenterDistance of the target X, the route runs
                                                        // across to the target X at its current Y. That
                                                        // vertex then meets the stop test at 531.
                                                        cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the route jogs across to the head's X
                                                        // and then down to the head.
                                                        cablelines.Add(new XYZ(nearestLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(nearestLocation.X, nearestLocation.Y, mpvsArray.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(nearestLocation.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                    }
                                                    else if (Math.Abs(mpvs.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, nearestLocation.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(nearestLocation.X, nearestLocation.Y, mpvsArray.Z));
                                                    }
                                                }
                                                #endregion

                                            }
                                            else if (nearestLocation.X == 0)
                                            {
                                                #region==0从列表中没找到

                                                // With no qualifying head, the next chain entry is
                                                // the target, and the direction test compares it
                                                // with MPVSLocation.
                                                if (Math.Abs(mpvs.X - MPVSLocation.X) < Math.Abs(mpvs.Y - MPVSLocation.Y))
                                                {
                                                    //两值差值的绝对值：若横坐标差值的绝对值值小于纵坐标差值的绝对值值
                                                    //创建距离：两个元素<点>的距离
                                                    if (Math.Abs(mpvs.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                    }
                                                    else if (Math.Abs(mpvs.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        // Away from the target in both axes, the route goes
                                                        // across to mpvs's X and then to mpvs.
                                                        cablelines.Add(new XYZ(mpvs.X, mpvsArray.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(mpvs.X, mpvs.Y, mpvsArray.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(mpvs.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, mpvs.Y, mpvsArray.Z));
                                                    }
                                                    else if (Math.Abs(mpvs.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, mpvs.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(mpvs.X, mpvs.Y, mpvsArray.Z));
                                                    }
                                                }
                                                #endregion
                                            }
                                            // The moved vertex is stored back so the right-of test
                                            // at 452 sees the new position.
                                            mpvsArray = cablelines[cablelines.Count - 1];
                                        }
                                        // Because mpvsArray was just moved, both blocks can run in
                                        // one step. For example, a vertex at X 100 left of an
                                        // entry at X 120 may first jog to a head at X 130, and
                                        // then 130 > 120 runs this block too.
                                        if (mpvsArray.X > mpvs.X)
                                        {
                                            XYZ nearestLocation = XYZ.Zero;
                                            double minDistance = 9999999;
                                            MPVSClass thenearestMPVS = null;
                                            foreach (MPVSClass mc in NextRowList)
                                            {
                                                // Same candidate rule as at 357, but
                                                // indexRowOfKeyHeader may already have been raised
                                                // by the left-side search in this step.
                                                if (mc.MPVSRowNumber > indexRowOfKeyHeader && mc.IsTheHeadPvCombiner && mc.MPVSRowNumber != NextRowList[NextRowList.Count - 1].MPVSRowNumber)
                                                {
                                                    double distance = mc.MPVSLocation.DistanceTo(mpvsArray);
                                                    if (distance < minDistance)
                                                    {
                                                        indexRowOfKeyHeader = mc.MPVSRowNumber;
                                                        minDistance = distance;
                                                        thenearestMPVS = mc;
                                                        nearestLocation = mc.MPVSLocation;
                                                    }
                                                }
                                            }
                                            if (nearestLocation.X != 0)
                                            {
                                                #region 不等于0,从列表中找到
                                                // Unlike the left-side block, this side has no
                                                // shortcut across to the target X; the route only
                                                // drops to the target Y or jogs to the head.
                                                if (Math.Abs(mpvsArray.X - nearestLocation.X) < Math.Abs(mpvsArray.Y - nearestLocation.Y))
                                                {
                                                    if (Math.Abs(nearestLocation.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        cablelines.Add(new XYZ(nearestLocation.X, mpvsArray.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(nearestLocation.X, nearestLocation.Y, mpvsArray.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(nearestLocation.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, nearestLocation.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(nearestLocation.X, nearestLocation.Y, mpvsArray.Z));
                                                    }
                                                }
                                                #endregion
                                            }
                                            else if (nearestLocation.X == 0)
                                            {
                                                #region==0从列表中没找到
                                                // Fallback without a head on the right side: mpvs is
                                                // tested against MPVSLocation, as at 414, but again
                                                // without the target-X shortcut.
                                                if (Math.Abs(mpvs.X - MPVSLocation.X) < Math.Abs(mpvs.Y - MPVSLocation.Y))
                                                {
                                                    if (Math.Abs(mpvs.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, MPVSLocation.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        cablelines.Add(new XYZ(mpvs.X, mpvsArray.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(mpvs.X, mpvs.Y, mpvsArray.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(mpvs.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, mpvs.Y, mpvsArray.Z));
                                                    }
                                                    else
                                                    {
                                                        cablelines.Add(new XYZ(mpvsArray.X, mpvs.Y, mpvsArray.Z));
                                                        cablelines.Add(new XYZ(mpvs.X, mpvs.Y, mpvsArray.Z));
                                                    }
                                                }
                                                #endregion
                                            }
                                            // Storing the vertex here keeps mpvsArray in step with
                                            // cablelines for the rest of this step.
                                            mpvsArray = cablelines[cablelines.Count - 1];
                                        }
                                        // The stop test runs after both side blocks, so one step
                                        // can add up to four vertices before the chain ends.
                                        if (Math.Abs(cablelines[cablelines.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }


                            // The closing leg for multi-entry rows always goes across, then
                            // vertically: both branches add the same two points. For example, from
                            // (30,12) to a target at (0,0), it adds (0,12) and then (0,0).
                            XYZ mpvsArray1 = cablelines[cablelines.Count - 1];
                            #region 加入到最下面的组件之间的线段
                            if (Math.Abs(mpvsArray1.X - MPVSLocation.X) > Math.Abs(mpvsArray1.Y - MPVSLocation.Y))
                            {
                                cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray1.Y, mpvsArray1.Z));
                                cablelines.Add(MPVSLocation);
                            }
                            else
                            {
                                cablelines.Add(new XYZ(MPVSLocation.X, mpvsArray1.Y, mpvsArray1.Z));
                                cablelines.Add(MPVSLocation);
                            }
                            #endregion
                            #endregion
                            #region 开始创建模型线
                            // The name takes the first four characters of MPVSCode. Combiners whose
                            // codes share those characters get the same cable name.
                            string mycable = "Cable_" + AllPvMPVSinthisRow[j].MPVSCode.Substring(0, 4);
                            // Each entry's route is passed to CaculateDepth and drawn separately,
                            // one CreateRfaLine call per entry of the row.
                            List<XYZ> cablelineandfinallydepth = CaculateDepth(Revit_Doc, cablelines, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, mycable, cablelines, cablelineandfinallydepth);
                            #endregion
                        }


                    }
                }
                #endregion
            }
        
        }
        #endregion
    }
}

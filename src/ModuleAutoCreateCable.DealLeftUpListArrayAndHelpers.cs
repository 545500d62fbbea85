/*
 * Routes cables from the items of LeftUpList, with LeftDownList as a fallback, to one target point
 * and places each route in the model as a spline family instance; in plan every leg added to a
 * route runs along X or along Y. DealLeftUpListArray numbers the rows and flags the largest-X item
 * of each row as its head. It then builds a point list for every head and every other row member
 * and passes it to CaculateDepth, then hands both lists to CreateRfaLine. CreateRfaLine draws a
 * curve through the points in a template family, saves it under TempPath, loads it back and places
 * an instance at the route's start. The code reads the class fields LeftUpList, LeftDownList,
 * RowMinestDistance, CableDepth, MinestDistance and TempPath, and writes row numbers and head
 * flags into the LeftUpList items. The static helpers sort lists in place by a coordinate, pick
 * the smaller of two distances, or find a downward face in an instance's geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace PridaLor
{
    partial class ModuleAutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// Does nothing when pvModules is empty; otherwise pvModules only serves as the obstacle
        /// set given to LineAndLineInsertResult. RowDistance limits the Y step between chained
        /// heads and NextHorDistance the X step. CenterDistance decides when a route is close
        /// enough to the target MPVSLocation. ColDistance is the sideways offset used to pass a
        /// blocked leg or to run beside a row head. Each routed item produces one CreateRfaLine
        /// call.
        /// </summary>
        private void DealLeftUpListArray(Document Revit_Doc,double RowDistance, double ColDistance, XYZ MPVSLocation,double CenterDistance, string invertername,List<DirectShape> pvModules,double NextHorDistance)
        {

            if (pvModules.Count > 0)
            {
                #region
                //行内最右边的PVcombiner设置列头IsTheHeadPvCombiner为true
                //1.行数标记
                double rowy = 0;
                // Row numbering assumes LeftUpList is already ordered by Y. The first item always
                // opens row 1; then a new row starts when Y jumps by more than half of
                // RowMinestDistance from the previous item. For example, with a value of 10,
                // items at Y 0, 3 and 12 get row numbers 1, 1 and 2.
                int rownum = 0;
                foreach (var pvcombiner in LeftUpList)
                {
                    if (rownum == 0 || Math.Abs(pvcombiner.MPVSLocation.Y - rowy) > RowMinestDistance / 2.0)
                    {
                        rowy = pvcombiner.MPVSLocation.Y;
                        rownum = rownum + 1;
                        pvcombiner.MPVSRowNumber = rownum;
                    }
                    else
                    {
                        pvcombiner.MPVSRowNumber = rownum;
                        // rowy follows the previous item rather than the first of the row, so Y
                        // may drift across many items without opening a new row, as long as each
                        // single step stays under half of RowMinestDistance.
                        rowy = pvcombiner.MPVSLocation.Y;
                    }
                }
                //2.判断边界行中最大x值为列头
                for (int i = 1; i < (rownum + 1); i++)
                {
                    // Row i is collected by rescanning the whole list; rows are numbered 1 to
                    // rownum without gaps, so each row has at least one member.
                    List<MPVSClass> interList = new List<MPVSClass>();
                    foreach (var item in LeftUpList)
                    {
                        if (item.MPVSRowNumber == i)
                        {
                            interList.Add(item);
                        }
                    }
                    // A lone item is its row's head. Head flags are only set in this method, not
                    // cleared, so an item already flagged before the call stays a head.
                    if (interList.Count == 1)
                    {
                        interList[0].IsTheHeadPvCombiner = true;
                    }
                    if (interList.Count > 1)
                    {
                        // With several items, the one with the largest X becomes head, and the
                        // strict test makes the first in list order win on equal X. For example, X
                        // values 5, 20 and 12 make the item at 20 the head.
                        double maxx = -9999999;
                        MPVSClass head=null;
                        foreach (var item in interList)
                        {
                            if (item.MPVSLocation.X > maxx)
                            {
                                 maxx = item.MPVSLocation.X;
                                 head = item;
                            }
                        }
                        head.IsTheHeadPvCombiner = true;
                    }
                }
                #endregion
                //3.遍历判断行以上同列射线穿过模块
                for (int i = 1; i < (rownum+1); i++)
                {
                    // Second pass over the same rows. Each head gets a route that can chain
                    // through heads of later rows; in rows with several items, each non-head also
                    // gets its own route that first moves beside its row head.
                    List<MPVSClass> interList = new List<MPVSClass>();
                    foreach (var item in LeftUpList)
                    {
                        if (item.MPVSRowNumber == i)
                        {
                            interList.Add(item);
                        }
                    }
                    #region
                    //如果列表中只有一个数
                    if (interList.Count == 1)
                    {
                        //如果该数是列头
                        if (interList[0].IsTheHeadPvCombiner)
                        {
                            // UpThreeList is the chain of heads the route will pass through.
                            // lastRowX and lastRowY hold the last chained position, so each
                            // candidate is measured from that head rather than from the start.
                            List<MPVSClass> UpThreeList = new List<MPVSClass>();
                            double lastRowY = interList[0].MPVSLocation.Y;
                            double lastRowX = interList[0].MPVSLocation.X;
                            foreach (var item in LeftUpList)
                            {
                                //LeftUp
                                if (item.MPVSRowNumber > i && item.IsTheHeadPvCombiner)
                                {
                                    // Only heads of later rows qualify, taken in list order. The Y
                                    // gap is signed, so any head lower than the last one passes
                                    // the Y test, while X must stay within NextHorDistance on
                                    // either side.
                                    if ((item.MPVSLocation.Y - lastRowY) < RowDistance && Math.Abs(item.MPVSLocation.X - lastRowX) < NextHorDistance)
                                    {
                                        // The reference moves to each accepted head. For example,
                                        // with RowDistance 10 and heads at Y 8, 15 and 30 above a
                                        // start at Y 0 (all within the X range), 8 and 15 are
                                        // chained and 30 is rejected because 30 - 15 = 15.
                                        lastRowY = item.MPVSLocation.Y;
                                        lastRowX = item.MPVSLocation.X;
                                        if (!item.IsTheHeadPvCombiner)
                                        {
                                            foreach (var item1 in LeftUpList)
                                            {
                                                if (item.MPVSRowNumber == item1.MPVSRowNumber && item1.IsTheHeadPvCombiner)
                                                {
                                                    UpThreeList.Add(item1);
                                                    lastRowY = item1.MPVSLocation.Y;
                                                    lastRowX = item1.MPVSLocation.X;
                                                    break;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            UpThreeList.Add(item);

                                        }
                                    }
                                }
                            }
                            //LeftDown
                            if (UpThreeList.Count == 0)
                            {
                                // LeftDownList is tried only when no LeftUp head was chained and
                                // this row lies more than RowDistance from the target in Y. Here
                                // candidates need only be within RowDistance in Y of the last
                                // chained point, with no X limit.
                                if (Math.Abs(interList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance)
                                {
                                    foreach (var pvcombiner in LeftDownList)
                                    {
                                        if (pvcombiner.MPVSRowNumber > i && pvcombiner.IsTheHeadPvCombiner)
                                        {
                                            if (Math.Abs(pvcombiner.MPVSLocation.Y - lastRowY) < RowDistance)
                                            {
                                                UpThreeList.Add(pvcombiner);
                                                lastRowY = pvcombiner.MPVSLocation.Y;
                                                lastRowX = pvcombiner.MPVSLocation.X;
                                            }
                                        }
                                    }
                                }
                            }
                            // RoutingXyz starts at the row head, and its last element is always
                            // the current end of the route.
                            List<XYZ> RoutingXyz = new List<XYZ>();//0.1.0.5.0.9
                            RoutingXyz.Add(interList[0].MPVSLocation);
                            // The chain is followed only when the start is more than
                            // CenterDistance from the target in both X and Y; otherwise the route
                            // goes straight to the final approach.
                            if (Math.Abs(RoutingXyz[RoutingXyz.Count - 1].X - MPVSLocation.X) > CenterDistance && Math.Abs(RoutingXyz[RoutingXyz.Count - 1].Y - MPVSLocation.Y) > CenterDistance)
                            {
                                for (int jj = 0; jj < UpThreeList.Count; jj++)
                                {
                                    // Each chained head adds an L-shaped turn, first along Y to
                                    // the head's Y and then along X to its position. For example,
                                    // from (0,0) to a head at (30,10), the points (0,10) and
                                    // (30,10) are added.
                                    XYZ xyzPoint1 = RoutingXyz[RoutingXyz.Count - 1];
                                    XYZ xyzPoint2 = new XYZ(UpThreeList[jj].MPVSLocation.X, UpThreeList[jj].MPVSLocation.Y, UpThreeList[jj].MPVSLocation.Z);
                                    Line InterLine = Line.CreateBound(xyzPoint1, xyzPoint2);
                                    if (xyzPoint1.X <= xyzPoint2.X)
                                    {
                                        bool interresult = LineAndLineInsertResult(InterLine, pvModules);
                                        RoutingXyz.Add(new XYZ(xyzPoint1.X, xyzPoint2.Y, xyzPoint1.Z));
                                        RoutingXyz.Add(new XYZ(xyzPoint2.X, RoutingXyz[RoutingXyz.Count - 1].Y, xyzPoint1.Z));
                                    }
                                    if (xyzPoint1.X > xyzPoint2.X)
                                    {
                                        bool interresult = LineAndLineInsertResult(InterLine, pvModules);
                                        RoutingXyz.Add(new XYZ(xyzPoint1.X, xyzPoint2.Y, xyzPoint1.Z));
                                        RoutingXyz.Add(new XYZ(xyzPoint2.X, xyzPoint2.Y, xyzPoint1.Z));
                                    }
                                    // Walking stops once the route's end is within CenterDistance
                                    // of the target in X; the remaining chained heads are not
                                    // visited.
                                    if (Math.Abs(RoutingXyz[RoutingXyz.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {
                                        break;
                                    }
                                }
                            }
                            #region
                            XYZ arrlast = RoutingXyz[RoutingXyz.Count - 1];
                            if (UpThreeList.Count == 0)
                            {
                                // When the X gap is the smaller one, the route runs along X to the
                                // target's X, and the vertical leg from there is tested against
                                // pvModules. For example, from arrlast (0,50) to target (10,0),
                                // the leg (10,50)-(10,0) is tested. If it is clear, (10,50) and
                                // the target follow; if it is hit and ColDistance is 2, the route
                                // uses (8,50), (8,0) and then the target.
                                if (Math.Abs(arrlast.X - MPVSLocation.X) < Math.Abs(arrlast.Y - MPVSLocation.Y))
                                {
                                    XYZ centerPoint = new XYZ(MPVSLocation.X, arrlast.Y, arrlast.Z);
                                    Line InterLineCenter = Line.CreateBound(centerPoint, new XYZ(centerPoint.X, MPVSLocation.Y, centerPoint.Z));
                                    bool interresult = LineAndLineInsertResult(InterLineCenter, pvModules);
                                    if (!interresult)
                                    {
                                        RoutingXyz.Add(centerPoint);
                                        RoutingXyz.Add(MPVSLocation);
                                    }
                                    else
                                    {
                                        RoutingXyz.Add(centerPoint - new XYZ(ColDistance, 0, 0));
                                        RoutingXyz.Add(MPVSLocation - new XYZ(ColDistance, 0.0, 0.0));
                                        RoutingXyz.Add(MPVSLocation);

                                    }
                                }
                                else
                                {
                                    // Otherwise the route runs along Y to the target's Y at its
                                    // current X, then along X to the target, with no obstacle
                                    // test.
                                    XYZ centerPoint = new XYZ(arrlast.X, MPVSLocation.Y, arrlast.Z);
                                    RoutingXyz.Add(centerPoint);
                                    RoutingXyz.Add(MPVSLocation);
                                }
                            }
                            else
                            {
                                // After a chain was followed, the approach is always along Y first
                                // and then along X, without a test.
                                XYZ centerPoint = new XYZ(arrlast.X, MPVSLocation.Y, arrlast.Z);
                                RoutingXyz.Add(centerPoint);
                                RoutingXyz.Add(MPVSLocation);
                            } 
                            #endregion
                            // Every branch names the file from the box code, characters 0-3 of
                            // 编号. Codes shorter than 4 characters throw.
                            string rfatemp = "Cable_" + interList[0].MPVSCode.Substring(0, 4);
                            // CaculateDepth returns a second point list. CreateRfaLine takes the
                            // route's two ends from RoutingXyz and everything in between from p.
                            List<XYZ> p = CaculateDepth(Revit_Doc, RoutingXyz, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, rfatemp, RoutingXyz, p);
                        }
                    }
                    #endregion
                    #region 
                    if (interList.Count > 1)
                    {
                        // Every item of a multi-item row is routed. The head branch and the
                        // non-head branch exclude each other, because IsTheHeadPvCombiner does not
                        // change between the two tests.
                        for (int j = 0; j < interList.Count; j++)
                        {
                            if (interList[j].IsTheHeadPvCombiner)
                            {
                                List<MPVSClass> UpThreeList = new List<MPVSClass>();
                                double lastRowY = interList[j].MPVSLocation.Y;
                                double lastRowX = interList[j].MPVSLocation.X;
                                //从下列中寻找同列的符合条件的PVcombiner（列表）
                                foreach (var item in LeftUpList)
                                {
                                    //LeftUp
                                    if (item.MPVSRowNumber > i && item.IsTheHeadPvCombiner && (Math.Abs(item.MPVSLocation.X - lastRowX) < (NextHorDistance)))
                                    {
                                        // Unlike the single-item case, closeness in X to the last
                                        // chained head is part of the outer test; the Y gap here
                                        // is again signed.
                                        if ((item.MPVSLocation.Y - lastRowY) < RowDistance)
                                        {
                                            UpThreeList.Add(item);
                                            lastRowY = item.MPVSLocation.Y;
                                            lastRowX = item.MPVSLocation.X;
                                        }
                                    }

                                }
                                //LeftDown
                                if (UpThreeList.Count == 0)
                                {
                                    // The distance-to-target check reads interList[0], the row's
                                    // first item, rather than the head being routed.
                                    if (Math.Abs(interList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance)
                                    {
                                        foreach (var pvcombiner in LeftDownList)
                                        {
                                            if (pvcombiner.MPVSRowNumber > i && pvcombiner.IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(pvcombiner.MPVSLocation.Y - lastRowY) < RowDistance)
                                                {
                                                    UpThreeList.Add(pvcombiner);
                                                    lastRowY = pvcombiner.MPVSLocation.Y;
                                                    lastRowX = pvcombiner.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }

                                List<XYZ> RoutingXyz = new List<XYZ>();//0.1.0.5.0.9
                                RoutingXyz.Add(interList[j].MPVSLocation);
                                if (Math.Abs(RoutingXyz[RoutingXyz.Count - 1].X - MPVSLocation.X) > CenterDistance && Math.Abs(RoutingXyz[RoutingXyz.Count - 1].Y - MPVSLocation.Y) > CenterDistance)
                                {
                                    for (int jj = 0; jj < UpThreeList.Count; jj++)
                                    {
                                        // Here each chained head adds a leg along X first, then
                                        // along Y. Going right, the leg ends ColDistance past the
                                        // head's X: from (0,0) to a head at (30,10) with
                                        // ColDistance 2, the points are (32,0) and (32,10). Going
                                        // left, it stops at the head's X. A head with exactly the
                                        // same X adds no point.
                                        XYZ SpecialPoint1 = RoutingXyz[RoutingXyz.Count - 1];
                                        XYZ SpecialPoint2 = UpThreeList[jj].MPVSLocation;
                                        Line InterLine = Line.CreateBound(new XYZ(SpecialPoint1.X, SpecialPoint2.Y, SpecialPoint1.Z), new XYZ(SpecialPoint2.X, SpecialPoint2.Y, SpecialPoint1.Z));
                                        if (SpecialPoint1.X < SpecialPoint2.X)
                                        {
                                            bool interresult = LineAndLineInsertResult(InterLine, pvModules);
                                            RoutingXyz.Add(new XYZ(SpecialPoint2.X + ColDistance, SpecialPoint1.Y, SpecialPoint1.Z));
                                            RoutingXyz.Add(new XYZ(RoutingXyz[RoutingXyz.Count - 1].X, SpecialPoint2.Y, SpecialPoint1.Z));
                                        }
                                        if (SpecialPoint1.X > SpecialPoint2.X)
                                        {
                                            bool interresult = LineAndLineInsertResult(InterLine, pvModules);
                                            RoutingXyz.Add(new XYZ(SpecialPoint2.X, SpecialPoint1.Y, SpecialPoint1.Z));
                                            RoutingXyz.Add(new XYZ(SpecialPoint2.X, SpecialPoint2.Y, SpecialPoint1.Z));
                                        }
                                        if (Math.Abs(RoutingXyz[RoutingXyz.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                                XYZ arrlast = RoutingXyz[RoutingXyz.Count - 1];
                                // This approach applies the X-versus-Y choice and the obstacle
                                // test whether or not a chain was followed, unlike the single-item
                                // case.
                                if (Math.Abs(arrlast.X - MPVSLocation.X) < Math.Abs(arrlast.Y - MPVSLocation.Y))
                                {
                                    XYZ centerPoint = new XYZ(MPVSLocation.X, arrlast.Y, arrlast.Z);
                                    Line InterLineCenter = Line.CreateBound(centerPoint, new XYZ(centerPoint.X, MPVSLocation.Y, centerPoint.Z));
                                    bool interresult = LineAndLineInsertResult(InterLineCenter, pvModules);
                                    if (!interresult)
                                    {
                                        RoutingXyz.Add(centerPoint);
                                        RoutingXyz.Add(MPVSLocation);
                                    }
                                    else
                                    {
                                        RoutingXyz.Add(centerPoint - new XYZ(ColDistance, 0, 0));
                                        RoutingXyz.Add(MPVSLocation - new XYZ(ColDistance, 0.0, 0.0));
                                        RoutingXyz.Add(MPVSLocation);
                                    }
                                }
                                else
                                {
                                    XYZ centerPoint = new XYZ(arrlast.X, MPVSLocation.Y, arrlast.Z);
                                    RoutingXyz.Add(centerPoint);
                                    RoutingXyz.Add(MPVSLocation);
                                }

                                // Items whose codes share their first four characters get the same
                                // file name, and CreateRfaLine saves over any earlier file with
                                // that name.
                                string rfatemp = "Cable_" + interList[j].MPVSCode.Substring(0, 4);
                                List<XYZ> p = CaculateDepth(Revit_Doc, RoutingXyz, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, rfatemp, RoutingXyz, p);

                            }
                            if (!interList[j].IsTheHeadPvCombiner)
                            {
                                // The first flagged item in interList is used as this row's head.
                                MPVSClass rowHead = new MPVSClass();
                                foreach (var item in interList)
                                {
                                    if (item.IsTheHeadPvCombiner)
                                    {
                                        rowHead = item;
                                        break;
                                    }
                                }
                                // The chain starts from the row head, not from this item. Both
                                // LeftUp and LeftDown candidates must be within RowDistance in Y
                                // (absolute) and within NextHorDistance in X of the last chained
                                // head.
                                List<MPVSClass> UpThreeList = new List<MPVSClass>();
                                double lastRowY = rowHead.MPVSLocation.Y;
                                double lastRowX = rowHead.MPVSLocation.X;
                                //从下列中寻找同列的符合条件的PVcombiner（列表）
                                foreach (var item in LeftUpList)
                                {
                                    //LeftUp
                                    if (item.MPVSRowNumber > i && item.IsTheHeadPvCombiner)
                                    {
                                        if ((Math.Abs(item.MPVSLocation.Y - lastRowY) < RowDistance) && (Math.Abs(item.MPVSLocation.X - lastRowX) < NextHorDistance))
                                        {
                                            UpThreeList.Add(item);
                                            lastRowY = item.MPVSLocation.Y;
                                            lastRowX = item.MPVSLocation.X;;
                                        }
                                    }

                                }
                                //LeftDown
                                if (UpThreeList.Count == 0)
                                {
                                    if (Math.Abs(interList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance)
                                    {
                                        foreach (var pvcombiner in LeftDownList)
                                        {
                                            if (pvcombiner.MPVSRowNumber > i && pvcombiner.IsTheHeadPvCombiner)
                                            {
                                                if ((Math.Abs(pvcombiner.MPVSLocation.Y - lastRowY) < RowDistance )&& (Math.Abs(pvcombiner.MPVSLocation.X - lastRowX) < NextHorDistance))
                                                {
                                                    UpThreeList.Add(pvcombiner);
                                                    lastRowY = pvcombiner.MPVSLocation.Y;
                                                    lastRowX = pvcombiner.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                                List<XYZ> RoutingXyz = new List<XYZ>();//0.1.0.5.0.9
                                RoutingXyz.Add(interList[j].MPVSLocation);
                                // With no chain, the item first goes to a point ColDistance right
                                // of its row head. For example, item (0,5), head (20,0) and
                                // ColDistance 2: the head is lower, so only (22,5) is added. If
                                // the head were higher, the route would run along Y to the head's
                                // Y and then along X.
                                if (UpThreeList.Count == 0)
                                {
                                    if (rowHead.MPVSLocation.Y < interList[j].MPVSLocation.Y)
                                    {
                                        XYZ point1 = new XYZ(rowHead.MPVSLocation.X + ColDistance, interList[j].MPVSLocation.Y, interList[j].MPVSLocation.Z);
                                        RoutingXyz.Add(point1);
                                    }
                                    else
                                    {
                                        RoutingXyz.Add(new XYZ(interList[j].MPVSLocation.X, rowHead.MPVSLocation.Y, interList[j].MPVSLocation.Z));
                                        XYZ point2 = new XYZ(rowHead.MPVSLocation.X + ColDistance, RoutingXyz[RoutingXyz.Count - 1].Y, RoutingXyz[RoutingXyz.Count - 1].Z);
                                        RoutingXyz.Add(point2);
                                    }

                                }
                                else
                                { }
                                // Unlike the head branch, only the X gap to the target decides
                                // whether the chain is walked.
                                if (Math.Abs(RoutingXyz[RoutingXyz.Count - 1].X - MPVSLocation.X) > CenterDistance)
                                {
                                    for (int jj = 0; jj < UpThreeList.Count; jj++)
                                    {
                                        XYZ SpecialPoint1 = RoutingXyz[RoutingXyz.Count - 1];
                                        XYZ SpecialPoint2 = UpThreeList[jj].MPVSLocation;
                                        Line InterLine = Line.CreateBound(new XYZ(SpecialPoint1.X, SpecialPoint2.Y, SpecialPoint1.Z), new XYZ(SpecialPoint2.X, SpecialPoint2.Y, SpecialPoint1.Z));
                                        if (SpecialPoint1.X < SpecialPoint2.X)
                                        {
                                            bool interresult = LineAndLineInsertResult(InterLine, pvModules);
                                            RoutingXyz.Add(new XYZ(SpecialPoint2.X + ColDistance, SpecialPoint1.Y, SpecialPoint1.Z));
                                            RoutingXyz.Add(new XYZ(RoutingXyz[RoutingXyz.Count - 1].X, SpecialPoint2.Y, SpecialPoint1.Z));
                                        }
                                        // Going left, this branch moves along Y first and then
                                        // along X, the reverse of the rightward case.
                                        if (SpecialPoint1.X > SpecialPoint2.X)
                                        {
                                            bool interresult = LineAndLineInsertResult(InterLine, pvModules);
                                            RoutingXyz.Add(new XYZ(SpecialPoint1.X, SpecialPoint2.Y, SpecialPoint1.Z));
                                            RoutingXyz.Add(new XYZ(SpecialPoint2.X, SpecialPoint2.Y, SpecialPoint1.Z));
                                        }
                                        if (Math.Abs(RoutingXyz[RoutingXyz.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                                XYZ arrlast = RoutingXyz[RoutingXyz.Count - 1];
                                if (Math.Abs(arrlast.X - MPVSLocation.X) < Math.Abs(arrlast.Y - MPVSLocation.Y))
                                {
                                    XYZ centerPoint = new XYZ(MPVSLocation.X, arrlast.Y, arrlast.Z);
                                    Line InterLineCenter = Line.CreateBound(centerPoint, new XYZ(centerPoint.X, MPVSLocation.Y, centerPoint.Z));
                                    bool interresult = LineAndLineInsertResult(InterLineCenter, pvModules);
                                    if (!interresult)
                                    {
                                        RoutingXyz.Add(centerPoint);
                                        RoutingXyz.Add(MPVSLocation);
                                    }
                                    else
                                    {
                                        RoutingXyz.Add(centerPoint - new XYZ(ColDistance, 0, 0));
                                        RoutingXyz.Add(MPVSLocation - new XYZ(ColDistance, 0.0, 0.0));
                                        RoutingXyz.Add(MPVSLocation);
                                    }

                                }
                                else
                                {
                                    XYZ centerPoint = new XYZ(arrlast.X, MPVSLocation.Y, arrlast.Z);
                                    RoutingXyz.Add(centerPoint);
                                    RoutingXyz.Add(MPVSLocation);
                                }
                                string rfatemp = "Cable_" + interList[j].MPVSCode.Substring(0, 4);
                                List<XYZ> p = CaculateDepth(Revit_Doc, RoutingXyz, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, rfatemp, RoutingXyz, p);

                            }
                        }
                    }
                    #endregion
                }
            }
        }
        /// <summary>
        /// Turns a route into a placed spline family instance. LineXyz supplies only its first and
        /// last points. NewXyz supplies the middle and is changed in place by the inserts and
        /// appends below, so the caller's list grows.
        /// </summary>
        private void CreateRfaLine(Document Revit_Doc, string rfaname, List<XYZ> LineXyz,List<XYZ> NewXyz)
        {
            // These two link lines join the route's real ends to the first and last points of
            // NewXyz.
            Line oneLine = Line.CreateBound(LineXyz[0], NewXyz[0]);
            Line endLine = Line.CreateBound(NewXyz[NewXyz.Count-1], LineXyz[LineXyz.Count-1]);
            // A link longer than 3 feet, Revit's internal length unit, gets points at 10%, 50% and
            // 90% of its length through normalized parameters. For a link of length 10, they lie
            // 1, 5 and 9 from NewXyz's last point.
            if (endLine.Length>3)
            {
                NewXyz.Add(endLine.Evaluate(0.1, true));
                NewXyz.Add(endLine.Evaluate(0.5, true));
                NewXyz.Add(endLine.Evaluate(0.9, true));
            }
            // The final order is: start, start-link points, NewXyz, end-link points, end. The end
            // is appended after the end-link points, then the start goes to index 0, and the
            // start-link points fill indexes 1 to 3.
            NewXyz.Add(LineXyz[LineXyz.Count - 1]);
            NewXyz.Insert(0, LineXyz[0]);
            if (oneLine.Length > 3)
            {
                NewXyz.Insert(1, oneLine.Evaluate(0.1, true));
                NewXyz.Insert(2, oneLine.Evaluate(0.5, true));
                NewXyz.Insert(3, oneLine.Evaluate(0.9, true));
            }
            // The template family is opened from a fixed path on every call; when it is a family
            // document, it is closed after saving.
            Document templateInstanceDocument = Revit_Doc.Application.OpenDocumentFile("C:/Program Files/LorlazaPlatform/资源文件夹/LorlazaBuliding/CableConvert.rfa");
            string rfaFile = rfaname + ".rfa";
            //ReferencePoint
            ReferencePointArray aRefPtArray = new ReferencePointArray();
            //获取原点
            XYZ originGeo = NewXyz[0] - XYZ.Zero;
            // Points copied into NewRoutingXyz are shifted by originGeo, the route's start, so the
            // family's curve begins at the family origin; the instance is later placed at
            // originGeo.
            List<XYZ> NewRoutingXyz = new List<XYZ>();
            double splineLength = 0;
            if (templateInstanceDocument.IsFamilyDocument)
            {
                #region 设置路径
                Transaction createSplineLine = new Transaction(templateInstanceDocument, "SetReferncePointParameter");
                createSplineLine.Start();
                //获取rfa中应设置的参照面点位
                for (int i = 0; i < NewXyz.Count; i++)
                {
                    // A point is kept when it lies more than 0.5 from the point before it in
                    // NewXyz, not from the last kept one. The first point is always kept and
                    // becomes (0,0,0).
                    if (i != 0)
                    {
                        XYZ before = NewXyz[i - 1];
                        XYZ after = NewXyz[i];
                        if (before.DistanceTo(after) > 0.5)
                        {
                            XYZ newPoint = NewXyz[i] - originGeo;
                            NewRoutingXyz.Add(newPoint);
                        }
                    }
                    if (i == 0)
                    {
                        XYZ newPoint = NewXyz[i] - originGeo;
                        NewRoutingXyz.Add(newPoint);
                    }
                }
                // A point is also dropped when it lies within 0.3 of any point kept so far, so a
                // route that comes back near an earlier point loses it. For example, a candidate
                // (0.2,0.1,0) is about 0.22 from a kept (0,0,0) and is dropped.
                List<XYZ> keptPoints = new List<XYZ>();
                for (int i = 0; i < NewRoutingXyz.Count; i++)
                {
                    XYZ candidate = NewRoutingXyz[i];
                    bool flaginter = false;
                    if (keptPoints.Count > 0)
                    {
                        foreach (var item in keptPoints)
                        {
                            double interDista = item.DistanceTo(candidate);
                            if (interDista < 0.3)
                            {
                                flaginter = true;
                                break;
                            }
                        }
                        if (!flaginter)
                        {
                            keptPoints.Add(candidate);
                        }
                    }
                    else
                    {
                        keptPoints.Add(candidate);
                    }
                }
                for (int i = 0; i < keptPoints.Count; i++)
                {
                    XYZ newPoint = keptPoints[i];
                    // Each kept point becomes a reference point, in order; NewCurveByPoints below
                    // needs at least two of them.
                    ReferencePoint pRp = templateInstanceDocument.FamilyCreate.NewReferencePoint(newPoint);
                    aRefPtArray.Append(pRp);
                }
                createSplineLine.Commit();
                #endregion
                #region 创建样条曲线,获取路径长度
                Transaction settingInstance = new Transaction(templateInstanceDocument, "CreateSplineLine");
                settingInstance.Start();
                // The curve is read as a HermiteSpline, and its approximate length becomes the
                // cable length later written to the instance.
                CurveByPoints cbp = templateInstanceDocument.FamilyCreate.NewCurveByPoints(aRefPtArray);
                HermiteSpline hs = cbp.GeometryCurve as HermiteSpline;
                splineLength = hs.ApproximateLength;
                settingInstance.Commit();
                SaveAsOptions oSaveAs = new SaveAsOptions();
                oSaveAs.OverwriteExistingFile = true;
                // The edited template is saved under TempPath as rfaname.rfa, replacing any file
                // of that name. If the template is not a family document, nothing is saved here
                // and splineLength stays 0.
                templateInstanceDocument.SaveAs(TempPath + rfaFile, oSaveAs);
                templateInstanceDocument.Close();
                #endregion
            }
            // Loading and placing share one transaction on the project document. It is committed
            // only when LoadFamily returned a family; otherwise it is rolled back.
            FamilyLoadOptions LoadOptions = new FamilyLoadOptions();
            Family interfamily = null;
            Transaction newTransaction = new Transaction(Revit_Doc, "SettingInstance");
            newTransaction.Start();
            // LoadFamily leaves interfamily null when the load does not happen, and then the
            // transaction is rolled back.
            Revit_Doc.LoadFamily(TempPath + rfaFile, LoadOptions, out interfamily);
            if (interfamily != null)
            {
               
                // The first symbol of the loaded family is activated, which Revit requires before
                // an instance of it is placed.
                List<ElementId> CableType = interfamily.GetFamilySymbolIds().ToList<ElementId>();
                FamilySymbol newType1 = Revit_Doc.GetElement(CableType[0]) as FamilySymbol;
                newType1.Activate();
                FamilyInstance cableinstance = Revit_Doc.Create.NewFamilyInstance(originGeo, newType1, StructuralType.NonStructural);
                // p is one foot expressed in millimetres, 304.8, as text.
                string p = UnitUtils.Convert(1.0, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_MILLIMETERS).ToString();
                // Both parameters are set as text. A parameter that LookupParameter does not find
                // throws inside the try and is ignored, so the instance is still committed.
                try
                {
                    // For example, a spline length of 100 feet is written as 30.48.
                    double maxCableLENGE = UnitUtils.Convert(splineLength, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_METERS);
                    cableinstance.LookupParameter("直径").Set(p);
                    cableinstance.LookupParameter("最大电缆长度").Set(maxCableLENGE.ToString());
                }
                catch (Exception)
                {
                }
                newTransaction.Commit();
            }
            else
            {
                newTransaction.RollBack();
            }
        }

        /// <summary>
        /// In-place bubble sort by ascending Y. Swaps happen only on strictly greater Y, so equal Y
        /// values keep their order; for example, Y values 5, 1, 5 become 1, 5, 5 with the two 5s in
        /// their original order.
        /// </summary>
        private static void Sort(List<MPVSClass> NeededPvCombiner)
        {
            for (int i = 0; i < NeededPvCombiner.Count; i++)
            {
                for (int j = 0; j < (NeededPvCombiner.Count - i - 1); j++)
                {
                    XYZ a = NeededPvCombiner[j].MPVSLocation;
                    XYZ b = NeededPvCombiner[j + 1].MPVSLocation;
                    MPVSClass ss = new MPVSClass();
                    if (a.Y > b.Y)
                    {
                        ss = NeededPvCombiner[j];
                        NeededPvCombiner[j] = NeededPvCombiner[j + 1];
                        NeededPvCombiner[j + 1] = ss;
                    }
                }
            }
        }
        /// <summary>
        /// The same in-place bubble sort, but by descending Y.
        /// </summary>
        private static void SortDown(List<MPVSClass> NeededPvCombiner)
        {
            for (int i = 0; i < NeededPvCombiner.Count; i++)
            {
                for (int j = 0; j < (NeededPvCombiner.Count - i - 1); j++)
                {
                    XYZ a = NeededPvCombiner[j].MPVSLocation;
                    XYZ b = NeededPvCombiner[j + 1].MPVSLocation;
                    MPVSClass ss = new MPVSClass();
                    if (a.Y < b.Y)
                    {
                        ss = NeededPvCombiner[j];
                        NeededPvCombiner[j] = NeededPvCombiner[j + 1];
                        NeededPvCombiner[j + 1] = ss;
                    }
                }
            }
        }
        /// <summary>
        /// Orders the list in place by distance in Y from y, nearest first. Equal distances keep
        /// their order, so items at y+3 and y-3 stay as given.
        /// </summary>
        private static void GetNearestY(List<MPVSClass> NeededPvCombiner,double y)
        {
            for (int i = 0; i < NeededPvCombiner.Count; i++)
            {
                for (int j = 0; j < (NeededPvCombiner.Count - i - 1); j++)
                {
                    XYZ a = NeededPvCombiner[j].MPVSLocation;
                    XYZ b = NeededPvCombiner[j + 1].MPVSLocation;
                    MPVSClass ss = new MPVSClass();
                    if (Math.Abs(y - a.Y) > Math.Abs(y - b.Y))
                    {
                        ss = NeededPvCombiner[j];
                        NeededPvCombiner[j] = NeededPvCombiner[j + 1];
                        NeededPvCombiner[j + 1] = ss;
                    }
                }
            }
        }
        /// <summary>
        /// 根据列
        /// </summary>
        /// <param name="NeededPvCombiner"></param>
        /// <param name="y"></param>
        private static void GetNearestX(List<MPVSClass> NeededPvCombiner, double y)
        {
            // Same as GetNearestY, but it measures how far each item's X lies from the argument
            // named y.
            for (int i = 0; i < NeededPvCombiner.Count; i++)
            {
                for (int j = 0; j < (NeededPvCombiner.Count - i - 1); j++)
                {
                    XYZ a = NeededPvCombiner[j].MPVSLocation;
                    XYZ b = NeededPvCombiner[j + 1].MPVSLocation;
                    MPVSClass ss = new MPVSClass();
                    if (Math.Abs(y - a.X) > Math.Abs(y - b.X))
                    {
                        ss = NeededPvCombiner[j];
                        NeededPvCombiner[j] = NeededPvCombiner[j + 1];
                        NeededPvCombiner[j + 1] = ss;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the smaller of the two distances from OrgionPoint; on a tie it takes the second,
        /// which has the same value.
        /// </summary>
        private static double GetMinestIntoPoints(XYZ OrgionPoint, XYZ minCJ, XYZ maxCJ)
        {
            double Minest = 0;
            double DistanceToMin = minCJ.DistanceTo(OrgionPoint);
            double DistanceToMax = maxCJ.DistanceTo(OrgionPoint);
            if (DistanceToMin < DistanceToMax)
            {
                Minest = DistanceToMin;
            }
            else
            {
                Minest = DistanceToMax;
            }
            return Minest;
        }

        /// <summary>
        /// Returns the origin of a downward-facing planar face in the instance's geometry for the
        /// given view, or XYZ.Zero when none is found.
        /// </summary>
        private static XYZ GetControlsInCableInstances(FamilyInstance familyInstance, View view)
        {
            XYZ tempLocation = XYZ.Zero;
            FamilyInstance selectedItem = familyInstance;
            Options view3dOpt = new Options();
            view3dOpt.ComputeReferences = true;
            // The geometry includes non-visible objects and references and is taken as shown in
            // the given view.
            view3dOpt.IncludeNonVisibleObjects = true;
            view3dOpt.View = view;

            GeometryElement ge = selectedItem.get_Geometry(view3dOpt);
            foreach (GeometryObject obj in ge)
            {
                // Only geometry nested in GeometryInstance objects is searched, in its transformed
                // instance form; solids directly under the element are skipped.
                GeometryInstance ginst = obj as GeometryInstance;
                if (ginst != null) // if this element is GeometryInstance,then we will get the info that we need
                {
                    foreach (GeometryObject gobj in ginst.GetInstanceGeometry())
                    {

                        // we look for Solid Object, and want the ones with a value only
                        Solid solid = gobj as Solid;
                        if (solid != null)
                        {
                            foreach (Face f in solid.Faces)
                            {
                                PlanarFace fa = f as PlanarFace;
                                // The face normal's Z must equal -1 exactly; when several faces
                                // match, the last one visited wins.
                                if (fa != null && fa.FaceNormal.Z == -1)
                                {
                                    tempLocation = fa.Origin;
                                }

                            }

                        }
                    }
                }
            }
            return tempLocation;
        }


    }
}

/*
 * Routes one cable from each photovoltaic string in the class-level LeftUpList to a single
 * collection point, MPVSLocation, and passes each route to CreateRfaLine. The method makes three
 * passes over the same list. First it numbers rows by comparing each entry's Y with the entry
 * before it. Then it flags the leftmost entry of each row through IsTheHeadPvCombiner. Last, row
 * by row, it gathers a chain of row leads a route may pass through and walks that chain with
 * right-angle turns. The passes must run in this order, because the walk reads both the row
 * numbers and the lead flags.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PridaLor
{
    /// <summary>
    /// 用于自动创建光伏电站的组件间电缆
    /// 在排列好光伏阵列树甚至预创建几个接线盒添加参数后使用
    /// </summary>
    partial class ModuleAutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// The method writes MPVSRowNumber and IsTheHeadPvCombiner onto the LeftUpList entries, so
        /// it changes that shared list's items as well as drawing cables. RowDistance and
        /// NextHorDistance limit how far in Y and X one link of a chain may reach. CenterDistance
        /// is how close a route end must come to the collection point's X or Y before the route
        /// turns onto it.
        /// </summary>
        private void NewDealLeftUpListArray(Document Revit_Doc, double RowDistance, double ColDistance,
            XYZ MPVSLocation, double CenterDistance, string invertername, List<DirectShape> pvModules,
            double NextHorDistance)
        {
            //各种获取电缆需要的信息并且进行布线
            double RecordYnum = 0;
            // The first string always starts row 1.
            int RowNum = 0;
            // Row numbers follow list order, so entries of one row must sit next to each other in
            // LeftUpList. An entry that returns to an earlier row's Y after another row gets a new
            // number. Example with RowMinestDistance 10: Y values 100, 103, 88, 90 give rows 1, 1,
            // 2, 2, because 3 is within 5 but 15 is not.
            foreach (MPVSClass pvclass in LeftUpList)
            {
                // A gap of exactly half of RowMinestDistance stays in the same row, because the
                // test is strictly greater than.
                if (RowNum == 0 || Math.Abs(pvclass.MPVSLocation.Y - RecordYnum) > RowMinestDistance / 2.0)
                {
                    RecordYnum = pvclass.MPVSLocation.Y;
                    RowNum++;
                    // Row numbers start at 1, and the later loops count from 1 up to RowNum
                    // inclusive.
                    pvclass.MPVSRowNumber = RowNum;
                }
                else
                {
                    pvclass.MPVSRowNumber = RowNum;
                    // RecordYnum is updated in this branch as well, which makes each comparison
                    // against the previous entry rather than against the row's first entry.
                    RecordYnum = pvclass.MPVSLocation.Y;
                }
            }


            // Second pass: marks one lead per row. The routing pass builds its chains from these
            // leads, so every row must have one before routing starts.
            for (int j = 1; j < RowNum + 1; j++)
            {
                // Each row's members are found again by scanning the whole list, so the work grows
                // with the number of rows times the list length.
                List<MPVSClass> aimclass = new List<MPVSClass>();
                foreach (MPVSClass pvmodules in LeftUpList)
                {
                    if (pvmodules.MPVSRowNumber == j)
                    {
                        aimclass.Add(pvmodules);
                    }

                }
                if (aimclass.Count == 1)//如果一排只有一个，说明所有的同母线PV都被连接完了，如果像之前那样去定义这个最左侧第二行的IsTheHeadPvCombiner就会出错
                {
                    // A lone entry becomes its row's lead without any X comparison.
                    aimclass[0].IsTheHeadPvCombiner = true;
                }
                if (aimclass.Count > 1)
                {
                    // The entry with the smallest X becomes the lead. When two entries share the
                    // smallest X, the first in list order wins, because the test is strictly less
                    // than. Example: X values 12, 5, 5 choose the second entry.
                    double MinX = 9999999;
                    MPVSClass claim = null;
                    foreach (MPVSClass pvmodules in aimclass)
                    {
                        if (pvmodules.MPVSLocation.X < MinX)
                        {
                            MinX = pvmodules.MPVSLocation.X;
                            claim = pvmodules;
                        }
                    }
                    // The flag stays set on the entry, and the routing pass below reads it both to
                    // pick chain links and to choose between the lead and non-lead handling.
                    claim.IsTheHeadPvCombiner = true;
                }
            }




            // Third pass: each row is handled in turn, and every entry of LeftUpList ends with
            // exactly one call to CreateRfaLine. A one-entry row takes the branch below. A row
            // with several entries takes the branch further down. The two differ in how the chain
            // of later leads is gathered.
            for (int j = 1; j < RowNum + 1; j++)
            {
                List<MPVSClass> aimclass = new List<MPVSClass>();
                // Pointlist2 holds the route of a lone string and Pointlist3 the route of each
                // string in a multi-string row. Both are reassigned before use.
                List<XYZ> Pointlist2 = new List<XYZ>(), Pointlist3 = new List<XYZ>();
                foreach (MPVSClass pvmodules in LeftUpList)
                {
                    if (pvmodules.MPVSRowNumber == j)
                    {
                        aimclass.Add(pvmodules);
                    }

                }

                if (aimclass.Count == 1)
                {
                    // The second pass flagged every lone entry as its row's lead, so this branch
                    // handles every one-entry row.
                    if (aimclass[0].IsTheHeadPvCombiner)
                    {
                        // FindRightListFirst becomes the ordered chain of points the route may
                        // pass through. Recordyy and Recordxx track the last point added, so each
                        // link is measured from the previous link, not from the string.
                        List<MPVSClass> FindRightListFirst = new List<MPVSClass>();
                        double Recordyy = aimclass[0].MPVSLocation.Y, Recordxx = aimclass[0].MPVSLocation.X;

                        foreach (MPVSClass pvantithisrow in LeftUpList)
                        {
                            // Only rows numbered after this one are searched, in list order, so
                            // the chain grows in the same direction as the row numbering.
                            if (pvantithisrow.MPVSRowNumber > j)//寻找下面的带有母线的电站组件
                            {
                                // A link must lie within RowDistance of the previous chain point
                                // in Y, and within both NextHorDistance and a fixed 20 in X. The
                                // two X tests measure the same difference, so the smaller limit
                                // decides. Example: with NextHorDistance 50, an entry 30 to the
                                // side is rejected by the 20 limit.
                                if (Math.Abs(pvantithisrow.MPVSLocation.Y - Recordyy) < RowDistance && Math.Abs(pvantithisrow.MPVSLocation.X - Recordxx) < NextHorDistance && Math.Abs(Recordxx - pvantithisrow.MPVSLocation.X) < 20)
                                {
                                    FindRightListFirst.Add(pvantithisrow);
                                    Recordyy = pvantithisrow.MPVSLocation.Y;
                                    Recordxx = pvantithisrow.MPVSLocation.X;
                                    // When the matched entry is not its row's lead, that row's
                                    // lead is appended right after it and becomes the new
                                    // reference, so the chain continues from the lead.
                                    if (!pvantithisrow.IsTheHeadPvCombiner)
                                    {
                                        foreach (MPVSClass pvxunzhao in LeftUpList)
                                        {
                                            if (pvxunzhao.MPVSRowNumber == pvantithisrow.MPVSRowNumber)
                                            {
                                                if (pvxunzhao.IsTheHeadPvCombiner)
                                                {
                                                    FindRightListFirst.Add(pvxunzhao);
                                                    Recordyy = pvxunzhao.MPVSLocation.Y;
                                                    Recordxx = pvxunzhao.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Fallback when no later row links to this string: if the string is not
                        // already within RowDistance in Y and NextHorDistance in X of the
                        // collection point, the chain is started from the lead of the row numbered
                        // just before it.
                        if (FindRightListFirst.Count == 0)
                        {
                            if (Math.Abs(aimclass[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(aimclass[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                            {
                                foreach (MPVSClass pvlast in LeftUpList)
                                {
                                    if (pvlast.MPVSRowNumber == (aimclass[0].MPVSRowNumber - 1))
                                    {
                                        if (pvlast.IsTheHeadPvCombiner == true)
                                        {
                                            // Recordyy is still the string's own Y here, because
                                            // the chain is empty, so the earlier lead must sit
                                            // within 20 of it in Y. Only the first such lead in
                                            // list order is taken.
                                            if (Math.Abs(pvlast.MPVSLocation.Y - Recordyy) < 20)
                                            {
                                                FindRightListFirst.Add(pvlast);
                                                Recordyy = pvlast.MPVSLocation.Y;
                                                Recordxx = pvlast.MPVSLocation.X;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (FindRightListFirst.Count > 0)
                                {
                                    // The reference moves to the earlier lead, and the following
                                    // links are measured from it.
                                    Recordyy = FindRightListFirst[0].MPVSLocation.Y;
                                    Recordxx = FindRightListFirst[0].MPVSLocation.X;
                                    // From the earlier lead, the chain continues through leads of
                                    // later rows, each within RowDistance in Y and NextHorDistance
                                    // in X of the last one added. Rows after the earlier lead
                                    // include this string's own row.
                                    foreach (MPVSClass pvmodules in LeftUpList)
                                    {
                                        if (pvmodules.MPVSRowNumber > FindRightListFirst[0].MPVSRowNumber)
                                        {
                                            if (pvmodules.IsTheHeadPvCombiner == true)
                                            {
                                                if (Math.Abs(pvmodules.MPVSLocation.Y - Recordyy) < RowDistance && Math.Abs(pvmodules.MPVSLocation.X - Recordxx) < NextHorDistance)
                                                {
                                                    FindRightListFirst.Add(pvmodules);
                                                    Recordyy = pvmodules.MPVSLocation.Y;
                                                    Recordxx = pvmodules.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Every route starts at the string's own location. Every corner point
                        // generated below copies the string's Z.
                        Pointlist2 = new List<XYZ>();
                        Pointlist2.Add(aimclass[0].MPVSLocation);
                        // SaveNumber is the highest row number already used. The lead search below
                        // considers only rows after it and raises it, so later chain steps look
                        // past rows already used.
                        int SaveNumber = aimclass[0].MPVSRowNumber;
                        // The chain walk runs only when the string is more than CenterDistance
                        // from the collection point in X. Otherwise the route goes straight to the
                        // final leg below.
                        if (Math.Abs(Pointlist2[Pointlist2.Count - 1].X - MPVSLocation.X) > CenterDistance)//下一个点坐标与母线的的距离差大于阈值
                        {
                            XYZ NowPoint = Pointlist2[Pointlist2.Count - 1];
                            // Chain points are visited in order. Each visit appends one or two
                            // corner points and moves NowPoint to the last of them.
                            for (int kk = 0; kk < FindRightListFirst.Count; kk++)
                            {
                                // NextPoint takes the route's current Z, so the corners stay level
                                // with the start.
                                XYZ NextPoint = new XYZ(FindRightListFirst[kk].MPVSLocation.X,
                                    FindRightListFirst[kk].MPVSLocation.Y, NowPoint.Z);
                                // Chain points within one unit of the current route end are
                                // skipped, so no near-zero leg is added.
                                if (NextPoint.DistanceTo(NowPoint) > 1)
                                {

                                    // Rightward step: the nearest lead is searched among chain
                                    // entries in rows after SaveNumber, leaving out the row of the
                                    // chain's last entry, by 3D distance to NowPoint.
                                    if (NowPoint.X < NextPoint.X)
                                    {
                                        XYZ Nearest = XYZ.Zero;
                                        double Recorddis = 9999999;
                                        MPVSClass ns = null;
                                        foreach (MPVSClass pvclass in FindRightListFirst)
                                        {
                                            if (pvclass.MPVSRowNumber > SaveNumber)
                                            {
                                                if (pvclass.IsTheHeadPvCombiner)
                                                {
                                                    // An entry in the chain's last row is never picked
                                                    // as Nearest, so a step toward the final chain point
                                                    // always falls to the NextPoint handling below.
                                                    if (pvclass.MPVSRowNumber != FindRightListFirst[FindRightListFirst.Count - 1].MPVSRowNumber)
                                                    {
                                                        double tempdis = pvclass.MPVSLocation.DistanceTo(NowPoint);
                                                        if (tempdis < Recorddis)
                                                        {
                                                            // SaveNumber rises as soon as a closer candidate is
                                                            // seen, so later candidates in the same scan must
                                                            // lie in rows after it. The choice therefore depends
                                                            // on chain order as well as on distance.
                                                            SaveNumber = pvclass.MPVSRowNumber;
                                                            Recorddis = tempdis;
                                                            ns = pvclass;
                                                            Nearest = pvclass.MPVSLocation;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Nearest stays XYZ.Zero when nothing qualifies, and a
                                        // non-zero X is read as a lead found. A lead at X exactly
                                        // 0 therefore takes the not-found handling.
                                        if (Nearest.X != 0)
                                        {
                                            // When the lead is farther from NowPoint in Y than in
                                            // X, the route only drops to the collection point's Y
                                            // if the lead's Y is within CenterDistance of it.
                                            // Otherwise the route runs along the current Y to the
                                            // lead's X, then to the lead. Example: NowPoint (0,
                                            // 0), Nearest (5, 30), collection Y 100 and
                                            // CenterDistance 10 add (5, 0), then (5, 30).
                                            if (Math.Abs(NowPoint.X - Nearest.X) < Math.Abs(NowPoint.Y - Nearest.Y))
                                            {
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(Nearest.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(Nearest.X, Nearest.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                // When the lead is farther in X, the same closeness
                                                // test applies, but the turn goes along X last: the
                                                // route first reaches the lead's Y at the current X,
                                                // then the lead.
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, Nearest.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(Nearest.X, Nearest.Y, NowPoint.Z));
                                                }

                                            }
                                        }


                                        // No lead found: the turn is decided against the
                                        // collection point instead, and the chain point itself is
                                        // the target.
                                        if (Nearest.X == 0)
                                        {
                                            // When NextPoint is farther from the collection point
                                            // in Y than in X, the route may drop straight to the
                                            // collection point's Y. Otherwise it runs along the
                                            // current Y to NextPoint's X, then to NextPoint.
                                            if (Math.Abs(NextPoint.X - MPVSLocation.X) < Math.Abs(NextPoint.Y - MPVSLocation.Y))
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NextPoint.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                // In this half, both outcomes first move to
                                                // NextPoint's Y at the current X. Only when
                                                // NextPoint is not near the collection point's Y
                                                // does the route go on to NextPoint itself.
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                        }
                                        // NowPoint moves to the new route end before the leftward
                                        // test. If the new corners leave the route to the right of
                                        // NextPoint, the leftward step also runs in this same
                                        // chain step.
                                        NowPoint = Pointlist2[Pointlist2.Count - 1];

                                    }

                                    // Same handling as above for a chain point to the left. When
                                    // the route does not turn onto the collection point's Y line,
                                    // the X tests against the collection point come next.
                                    if (NowPoint.X > NextPoint.X)
                                    {
                                        // The lead search matches the rightward step and shares
                                        // SaveNumber with it, so a row taken by one step is not
                                        // searched again by the other.
                                        XYZ Nearest = XYZ.Zero;
                                        double Recorddis = 9999999;
                                        MPVSClass ns = null;
                                        foreach (MPVSClass pvclass in FindRightListFirst)
                                        {
                                            if (pvclass.MPVSRowNumber > SaveNumber)
                                            {
                                                if (pvclass.IsTheHeadPvCombiner)
                                                {
                                                    if (pvclass.MPVSRowNumber != FindRightListFirst[FindRightListFirst.Count - 1].MPVSRowNumber)
                                                    {
                                                        double tempdis = pvclass.MPVSLocation.DistanceTo(NowPoint);
                                                        if (tempdis < Recorddis)
                                                        {
                                                            SaveNumber = pvclass.MPVSRowNumber;
                                                            Recorddis = tempdis;
                                                            ns = pvclass;
                                                            Nearest = pvclass.MPVSLocation;
                                                        }
                                                    }

                                                }
                                            }



                                        }

                                        // Found-lead turns match the rightward step, apart from
                                        // the added middle test on the chain point's X.
                                        if (Nearest.X != 0)
                                        {
                                            if (Math.Abs(NowPoint.X - Nearest.X) < Math.Abs(NowPoint.Y - Nearest.Y))
                                            {
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                // Otherwise, when the chain point already lines up in
                                                // X with the collection point, the route jumps to
                                                // that X at the current Y.
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(MPVSLocation.X, NowPoint.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(Nearest.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(Nearest.X,
                                                        Nearest.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                // In the X-dominant half, the middle test ends on
                                                // the collection point's Y at the current X, the
                                                // same point the first test adds.
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, Nearest.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(
                                                        Nearest.X, Nearest.Y, NowPoint.Z));
                                                }

                                            }
                                        }

                                        // No lead found: as in the rightward step, but with the
                                        // added collection-X test in both halves. That test adds
                                        // the collection point's Y at the current X in each half.
                                        if (Nearest.X == 0)
                                        {
                                            if (Math.Abs(NextPoint.X - MPVSLocation.X) < Math.Abs(NextPoint.Y - MPVSLocation.Y))
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NextPoint.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                }
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist2.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                    Pointlist2.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                        }
                                        // The new route end becomes the start for the next chain
                                        // point.
                                        NowPoint = Pointlist2[Pointlist2.Count - 1];
                                    }


                                    // The walk stops once the route end is within CenterDistance
                                    // of the collection point in X. Any remaining chain points are
                                    // left unused, and the final leg closes the route.
                                    if (Math.Abs(Pointlist2[Pointlist2.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {
                                        break;
                                    }

                                }


                            }



                        }
                        // The final leg starts from wherever the walk ended, or from the string
                        // itself when no walk ran.
                        XYZ endPoint = Pointlist2[Pointlist2.Count - 1];



                        // Each of the four branches below appends the same two points: the route
                        // end moved to the collection point's Y, then the collection point.
                        // Example: end (20, 30, z) and collection point (50, 100, z0) add (20,
                        // 100, z), then (50, 100, z0).
                        if (MPVSLocation.Y > endPoint.Y)//创上面最近的母线
                        {
                            if (Math.Abs(endPoint.X - MPVSLocation.X) > Math.Abs(endPoint.Y - MPVSLocation.Y))
                            {
                                XYZ NewZuiZhong2 = new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z);


                                Pointlist2.Add(NewZuiZhong2);
                                // The collection point keeps its own Z, so only this last point
                                // can differ in height from the rest of the route.
                                Pointlist2.Add(MPVSLocation);


                            }
                            else
                            {
                                XYZ NewZuiZhong3 = new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z);
                                Pointlist2.Add(NewZuiZhong3);
                                Pointlist2.Add(MPVSLocation);
                            }
                        }
                        else
                        {
                            if (Math.Abs(endPoint.X - MPVSLocation.X) > Math.Abs(endPoint.Y - MPVSLocation.Y))
                            {
                                XYZ NewZuiZhong2 = new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z);

                                Pointlist2.Add(NewZuiZhong2);
                                Pointlist2.Add(MPVSLocation);
                            }
                            else
                            {
                                XYZ NewZuiZhong3 = new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z);
                                Pointlist2.Add(NewZuiZhong3);
                                Pointlist2.Add(MPVSLocation);
                            }

                        }
                        // The cable name is Cable_ followed by the first four characters of
                        // MPVSCode. Strings that share those characters get the same name. A code
                        // shorter than four characters makes Substring throw
                        // ArgumentOutOfRangeException.
                        string QuZhongDaoWeiZhi1 = "Cable_" + aimclass[0].MPVSCode.Substring(0, 4);

                        List<XYZ> Pointlist3_1 = new List<XYZ>();

                        // CaculateDepth receives the plan route together with the class members
                        // CableDepth and MinestDistance. Its result goes to CreateRfaLine beside
                        // Pointlist2 and the cable name.
                        Pointlist3_1 = CaculateDepth(Revit_Doc, Pointlist2, CableDepth, MinestDistance);
                                                
                        CreateRfaLine(Revit_Doc, QuZhongDaoWeiZhi1, Pointlist2, Pointlist3_1);  


                    }
                }

                // Rows with several strings: each string gets its own route, and the chain is
                // rebuilt for each one.
                if (aimclass.Count > 1)
                {
                    for (int i = 0; i < aimclass.Count; i++)
                    {
                        List<MPVSClass> FindRightListFirst = new List<MPVSClass>();
                        double Recordyy = aimclass[i].MPVSLocation.Y, Recordxx = aimclass[i].MPVSLocation.X;
                        // A string that is not the lead first goes to the lead of its row.
                        if (aimclass[i].IsTheHeadPvCombiner == false)
                        {
                            // Find returns the first flagged entry of the row, and the second pass
                            // flagged one, so a non-lead's chain always starts with this link.
                            // Recordyy and Recordxx are not moved to it, so later-row links are
                            // still measured from the string itself.
                            FindRightListFirst.Add(aimclass.Find(m => m.IsTheHeadPvCombiner));
                        }
                        foreach (MPVSClass pvantithisrow in LeftUpList)
                        {
                            // Unlike the one-entry case, only leads of later rows are linked.
                            // There is no fixed 20 limit in X and no detour through non-lead
                            // entries.
                            if (pvantithisrow.MPVSRowNumber > j && pvantithisrow.IsTheHeadPvCombiner)
                            {
                                if (Math.Abs(pvantithisrow.MPVSLocation.Y - Recordyy) < RowDistance && Math.Abs(pvantithisrow.MPVSLocation.X - Recordxx) < NextHorDistance)
                                {
                                    FindRightListFirst.Add(pvantithisrow);
                                    Recordyy = pvantithisrow.MPVSLocation.Y;
                                    Recordxx = pvantithisrow.MPVSLocation.X;
                                }
                            }
                        }

                        // Every non-lead already holds its row's lead in the chain, so only a lead
                        // string can reach this fallback.
                        if (FindRightListFirst.Count == 0)
                        {
                            // The distance test and the earlier row number come from aimclass[0],
                            // the row's first entry in list order. The 20 limit in Y and the
                            // NextHorDistance test in X use the current string's position.
                            if (Math.Abs(aimclass[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(aimclass[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                            {
                                foreach (MPVSClass pvlast in LeftUpList)
                                {
                                    if (pvlast.MPVSRowNumber == (aimclass[0].MPVSRowNumber - 1))
                                    {
                                        if (pvlast.IsTheHeadPvCombiner == true)
                                        {
                                            if (Math.Abs(pvlast.MPVSLocation.Y - Recordyy) < 20 && Math.Abs(pvlast.MPVSLocation.X - Recordxx) < NextHorDistance)
                                            {
                                                FindRightListFirst.Add(pvlast);
                                                Recordyy = pvlast.MPVSLocation.Y;
                                                Recordxx = pvlast.MPVSLocation.X;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (FindRightListFirst.Count > 0)
                                {

                                    // As in the one-entry case, the chain continues from the
                                    // earlier lead through leads of later rows within RowDistance
                                    // and NextHorDistance.
                                    Recordyy = FindRightListFirst[0].MPVSLocation.Y;
                                    Recordxx = FindRightListFirst[0].MPVSLocation.X;
                                    foreach (MPVSClass pvmodules in LeftUpList)
                                    {
                                        if (pvmodules.MPVSRowNumber > FindRightListFirst[0].MPVSRowNumber)
                                        {
                                            if (pvmodules.IsTheHeadPvCombiner == true)
                                            {
                                                if (Math.Abs(pvmodules.MPVSLocation.Y - Recordyy) < RowDistance && Math.Abs(pvmodules.MPVSLocation.X - Recordxx) < NextHorDistance)
                                                {
                                                    FindRightListFirst.Add(pvmodules);
                                                    Recordyy = pvmodules.MPVSLocation.Y;
                                                    Recordxx = pvmodules.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Route building follows the one-entry walk, except that here the
                        // rightward step carries the extra collection-X tests and the leftward
                        // step does not.
                        Pointlist3 = new List<XYZ>();
                        Pointlist3.Add(aimclass[i].MPVSLocation);
                        int SaveNumber = aimclass[i].MPVSRowNumber;
                        if (Math.Abs(Pointlist3[Pointlist3.Count - 1].X - MPVSLocation.X) > CenterDistance)
                        {
                            XYZ NowPoint = Pointlist3[Pointlist3.Count - 1];
                            for (int kk = 0; kk < FindRightListFirst.Count; kk++)
                            {
                                XYZ NextPoint = new XYZ(FindRightListFirst[kk].MPVSLocation.X,
                                    FindRightListFirst[kk].MPVSLocation.Y, NowPoint.Z);

                                if (NextPoint.DistanceTo(NowPoint) > 1)
                                {
                                    // Rightward step with the added test on the chain point's X.
                                    // In both found-lead halves, that test ends on the collection
                                    // point's Y at the current X.
                                    if (NowPoint.X < NextPoint.X)
                                    {
                                        XYZ Nearest = XYZ.Zero;
                                        double Recorddis = 9999999;
                                        MPVSClass ns = null;
                                        foreach (MPVSClass pvclass in FindRightListFirst)
                                        {
                                            if (pvclass.MPVSRowNumber > SaveNumber)
                                            {

                                                if (pvclass.IsTheHeadPvCombiner)
                                                {
                                                    if (pvclass.MPVSRowNumber != FindRightListFirst[FindRightListFirst.Count - 1].MPVSRowNumber)
                                                    {
                                                        // Distance is measured in 3D from the stored
                                                        // location, so a difference in Z between a lead and
                                                        // the route also counts.
                                                        double tempdis = pvclass.MPVSLocation.DistanceTo(NowPoint);
                                                        if (tempdis < Recorddis)
                                                        {
                                                            SaveNumber = pvclass.MPVSRowNumber;
                                                            Recorddis = tempdis;
                                                            ns = pvclass;
                                                            Nearest = pvclass.MPVSLocation;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (Nearest.X != 0)
                                        {
                                            if (Math.Abs(NowPoint.X - Nearest.X) < Math.Abs(NowPoint.Y - Nearest.Y))
                                            {
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何

                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                // Otherwise the collection point's X is tested
                                                // against NextPoint, the chain point, not against
                                                // Nearest.
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(Nearest.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(Nearest.X, Nearest.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, Nearest.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(Nearest.X, Nearest.Y, NowPoint.Z));
                                                }
                                            }
                                        }



                                        // No lead found: when NextPoint's X is within
                                        // CenterDistance of the collection point's X, the
                                        // Y-dominant half runs along the current Y to the
                                        // collection point's X. The X-dominant half instead drops
                                        // to the collection point's Y at the current X.
                                        if (Nearest.X == 0)
                                        {
                                            if (Math.Abs(NextPoint.X - MPVSLocation.X) < Math.Abs(NextPoint.Y - MPVSLocation.Y))
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(MPVSLocation.X, NowPoint.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NextPoint.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(NextPoint.X, NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                }
                                                else if (Math.Abs(NextPoint.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                        }
                                        NowPoint = Pointlist3[Pointlist3.Count - 1];

                                    }

                                    // Leftward step without the collection-X tests, matching the
                                    // rightward step of the one-entry walk. Because the lead is
                                    // the row's leftmost entry and the first chain point, a
                                    // non-lead string comes here for its first link unless it
                                    // shares the lead's X.
                                    if (NowPoint.X > NextPoint.X)
                                    {
                                        XYZ Nearest = XYZ.Zero;
                                        double Recorddis = 9999999;
                                        MPVSClass ns = null;
                                        foreach (MPVSClass pvclass in FindRightListFirst)
                                        {
                                            if (pvclass.MPVSRowNumber > SaveNumber)
                                            {
                                                if (pvclass.IsTheHeadPvCombiner)
                                                {
                                                    if (pvclass.MPVSRowNumber !=
                                                        FindRightListFirst[FindRightListFirst.Count - 1].MPVSRowNumber)
                                                    {
                                                        double tempdis = pvclass.MPVSLocation.DistanceTo(NowPoint);
                                                        if (tempdis < Recorddis)
                                                        {
                                                            SaveNumber = pvclass.MPVSRowNumber;
                                                            Recorddis = tempdis;
                                                            ns = pvclass;
                                                            Nearest = pvclass.MPVSLocation;
                                                        }
                                                    }
                                                }
                                            }


                                        }

                                        // Found-lead turns follow the same Y-versus-X split as the
                                        // rightward step of the one-entry walk.
                                        if (Nearest.X != 0)
                                        {
                                            if (Math.Abs(NowPoint.X - Nearest.X) < Math.Abs(NowPoint.Y - Nearest.Y))
                                            {
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(Nearest.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(Nearest.X, Nearest.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(Nearest.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, Nearest.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(Nearest.X,
                                                        Nearest.Y, NowPoint.Z));
                                                }
                                            }
                                        }


                                        // When no lead qualifies, the turn is again decided
                                        // between NextPoint and the collection point.
                                        if (Nearest.X == 0)
                                        {
                                            if (Math.Abs(NextPoint.X - MPVSLocation.X) < Math.Abs(NextPoint.Y - MPVSLocation.Y))
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, MPVSLocation.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NextPoint.X, NowPoint.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(NextPoint.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                }
                                                else
                                                {
                                                    // 创建线的几何
                                                    Pointlist3.Add(new XYZ(NowPoint.X, NextPoint.Y, NowPoint.Z));
                                                    Pointlist3.Add(new XYZ(NextPoint.X,
                                                        NextPoint.Y, NowPoint.Z));
                                                }
                                            }
                                        }
                                        // NowPoint moves to the new route end, ready for the next
                                        // chain point.
                                        NowPoint = Pointlist3[Pointlist3.Count - 1];
                                    }

                                    // Same early stop as in the one-entry walk: once the route end
                                    // lines up with the collection point in X, the remaining links
                                    // are dropped.
                                    if (Math.Abs(Pointlist3[Pointlist3.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {
                                        break;
                                    }
                                }

                            }
                        }



                        // The final leg has no Y comparison here. Both branches append the route
                        // end at the collection point's Y, then the collection point with its own
                        // Z.
                        XYZ endPoint = Pointlist3[Pointlist3.Count - 1];

                        if (Math.Abs(endPoint.X - MPVSLocation.X) > Math.Abs(endPoint.Y - MPVSLocation.Y))
                        {
                            XYZ NewZuiZhong2 = new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z);

                            Pointlist3.Add(NewZuiZhong2);
                            Pointlist3.Add(MPVSLocation);
                        }
                        else
                        {
                            XYZ NewZuiZhong3 = new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z);
                            Pointlist3.Add(NewZuiZhong3);
                            Pointlist3.Add(MPVSLocation);
                        }

                        // As in the single-string case, the name takes the first four characters
                        // of MPVSCode.
                        string QuZhongDaoWeiZhi1 = "Cable_" + aimclass[i].MPVSCode.Substring(0, 4);

                        List<XYZ> Pointlist3_1 = new List<XYZ>();

                        // Depth processing and cable creation run once per string, so a row of n
                        // strings produces n cables, each named from its own MPVSCode.
                        Pointlist3_1 = CaculateDepth(Revit_Doc, Pointlist3, CableDepth, MinestDistance);
                        CreateRfaLine(Revit_Doc, QuZhongDaoWeiZhi1, Pointlist3, Pointlist3_1);
                    }
                }

            }

        }
    }
}

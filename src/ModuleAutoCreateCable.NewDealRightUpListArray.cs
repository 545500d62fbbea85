/*
 * Routes cable polylines from the combiner boxes in RightUpList to one target point, MPVSLocation,
 * which the code's own comments call the inverter. The first pass numbers the boxes into rows by
 * Y. The second flags the lowest-X box of each row as its lead. The third uses those row numbers
 * and flags, stored on the shared MPVSClass items, to chain leads of higher rows and route each
 * cable through them, so the passes must run in that order. Each cable is a point list whose legs
 * are axis-aligned in plan, sent through CaculateDepth and then CreateRfaLine under a name built
 * from the box code.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
 
namespace PridaLor
{
    partial class ModuleAutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// Takes its boxes from the RightUpList field, and reads RowMinestDistance, CableDepth and
        /// MinestDistance from the class. RowDistance and NextHorDistance bound the Y and X gaps
        /// between consecutive chain members. CenterDistance is the band around the target's X and
        /// Y that ends routing or turns a leg onto the target's lines. Items of RightUpList are
        /// changed in place: their row number is overwritten and their lead flag may be set to
        /// true, but this method never sets a flag back to false.
        /// </summary>
        private void NewDealRightUpListArray(Document Revit_Doc,double RowDistance, double ColDistance, XYZ MPVSLocation, double CenterDistance, string invertername, List<DirectShape> pvModules, double NextHorDistance)
        {
            if (pvModules.Count < 0)
            {
                return;
            }
            #region 进行几列的判定
            int RowNumber;
            // The marker starts at 0, so a first box whose Y is within RowMinestDistance/2 of zero
            // keeps row 0 instead of opening row 1.
            double RowMarker=0;
            int RowIndex = 0;
            // Rows are found by walking RightUpList in its stored order and comparing each box's Y
            // with the previous box's Y, so the grouping only matches the layout when the list is
            // ordered by Y. For example, with RowMinestDistance 10 and Ys of 30, 32 and 50: the
            // first box differs from the starting marker 0 by 30 and gets row 1; the second
            // differs by 2 and stays in row 1; the third differs by 18 and gets row 2. RowNumber
            // ends as 2.
            foreach (MPVSClass mclass in RightUpList)
            {
                if (Math.Abs(mclass.MPVSLocation.Y - RowMarker) > RowMinestDistance/2)
                {
                    RowMarker = mclass.MPVSLocation.Y;
                    RowIndex = RowIndex + 1;
                    mclass.MPVSRowNumber = RowIndex;
                }
                else
                {
                    mclass.MPVSRowNumber = RowIndex;
                    // The marker follows every box, not only the first of a row. A run of boxes
                    // whose Y creeps by less than half of RowMinestDistance at each step therefore
                    // stays in one row, however far it drifts in total.
                    RowMarker = mclass.MPVSLocation.Y;
                }
            }

            // RowNumber is the highest row index given out. It stays 0 when the list is empty or
            // every box sits near Y zero.
            RowNumber = RowIndex;
            #endregion

            #region 挨个列标记头部排汇柜
            // Rows run from 0 to RowNumber inclusive because row 0 can hold boxes near Y zero. An
            // empty row gives an empty OneRowClass and fails both count tests below.
            for (int i =0; i< RowNumber+1; i++)
            {
                List<MPVSClass> OneRowClass=new List<MPVSClass>();
                foreach (MPVSClass mclass in RightUpList)
                {
                    if (mclass.MPVSRowNumber == i )
                    {
                        OneRowClass.Add(mclass);
                    }
                }
                // A one-box row makes that box its lead without comparing X.
                if (OneRowClass.Count == 1)
                {
                    OneRowClass[0].IsTheHeadPvCombiner = true;
                }
                if (OneRowClass.Count>1)
                {
                    // The lead is the box with the smallest X. The strict comparison keeps the
                    // earliest box in list order when X values tie.
                    double MinX = 9999999;
                    MPVSClass HeadPvCombiner = null;
                    foreach (MPVSClass mclass in OneRowClass)
                    {
                        if (mclass.MPVSLocation.X < MinX)
                        {
                            MinX = mclass.MPVSLocation.X;
                            HeadPvCombiner = mclass;
                        }
                    }
                    HeadPvCombiner.IsTheHeadPvCombiner = true;
                }
            }
            #endregion

            #region 仅设置新的排汇柜Y方向列表一列的电缆线路
            // Routing pass over the same row indices. A single-box row gets one cable from that
            // box, and a row of several boxes gets one cable per box.
            for (int j = 0; j < RowNumber + 1; j++)
            {
                List<MPVSClass> OneRowClass = new List<MPVSClass>();
                foreach (MPVSClass mclass in RightUpList)
                {
                    if (mclass.MPVSRowNumber == j)
                    {
                        OneRowClass.Add(mclass);
                    }
                }
                // In a one-box row the box was just flagged as lead in the pass above, so this
                // branch routes that box's cable.
                if (OneRowClass.Count == 1 && OneRowClass[0].IsTheHeadPvCombiner)
                {
                    List<MPVSClass> NextMPVSList = new List<MPVSClass>();
                    double marker1;  //marker1+1为MPVS的排数，marker为Y方向距离，mmarker1为电缆连线的marker
                    double mmarker1;
                    // Both markers start at the box itself and then move to each box added to the
                    // chain. Every next member is therefore measured against the previous member,
                    // not against the starting row.
                    marker1 = OneRowClass[0].MPVSLocation.Y;
                    mmarker1 = OneRowClass[0].MPVSLocation.X;

                    #region 确定纵向每行的最终要连接的排汇柜
                    // The chain is built in a single pass over RightUpList in stored order, and a
                    // box earlier in the list is not revisited once the markers move. For example,
                    // with RowDistance 15 and NextHorDistance 8, a box at (0,0) accepts a
                    // higher-row box at (3,12), then, measured from there, one at (6,25). It
                    // rejects one at (20,12), whose X gap of 20 or more exceeds 8 from either
                    // marker.
                    foreach (MPVSClass mclass in RightUpList)
                    {
                        // A box qualifies only if it lies in a higher row than j and falls
                        // strictly inside both gaps, measured from the current markers.
                        if (mclass.MPVSRowNumber>j && Math.Abs(mclass.MPVSLocation.Y - marker1) < RowDistance && Math.Abs(mclass.MPVSLocation.X - mmarker1) < NextHorDistance)
                        {
                            NextMPVSList.Add(mclass);
                            marker1 = mclass.MPVSLocation.Y;
                            mmarker1 = mclass.MPVSLocation.X;
                            // A non-lead box found in range also pulls in the lead of its own row,
                            // taken from a scan of the whole list. The markers jump to that lead,
                            // so the chain continues from the lead's position.
                            if (!mclass.IsTheHeadPvCombiner)
                            {
                                foreach (MPVSClass mclass2 in RightUpList)
                                {
                                    if (mclass2.MPVSRowNumber == mclass.MPVSRowNumber && mclass2.IsTheHeadPvCombiner)
                                    {
                                        NextMPVSList.Add(mclass2);
                                        marker1 = mclass2.MPVSLocation.Y;
                                        mmarker1 = mclass2.MPVSLocation.X;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // With no chain found, a box far from the target falls back to the lead of the
                    // row just below, j - 1, and chains onward from there.
                    if (NextMPVSList.Count == 0)
                    {
                        // The fallback is tried when the box lies beyond RowDistance of the target
                        // in Y or beyond NextHorDistance in X. A box within both ranges keeps an
                        // empty list and is joined to the target by the final legs alone.
                        if ((Math.Abs(OneRowClass[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(OneRowClass[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance))
                        {
                            foreach (MPVSClass mclass in RightUpList)
                            {
                                // The markers still hold the box's own position here, so the first
                                // lead of row j - 1 whose Y is within 20 units of the box is
                                // taken. In this single-box case its X is not checked, and for j
                                // of 0 the row number -1 matches no box.
                                if (mclass.MPVSRowNumber == j - 1 & mclass.IsTheHeadPvCombiner)
                                {
                                    if (Math.Abs(mclass.MPVSLocation.Y - marker1) < 20)
                                    {
                                        NextMPVSList.Add(mclass);
                                        marker1 = mclass.MPVSLocation.Y;
                                        mmarker1 = mclass.MPVSLocation.X;
                                        break;
                                    }
                                }
                            }
                            // Once a lower-row lead is found, the markers reset to it and the same
                            // one-pass chaining runs again over leads in rows above that lead's
                            // row. The fallback lead stays first in the list.
                            if (NextMPVSList.Count > 0)
                            {
                                marker1 = NextMPVSList[0].MPVSLocation.Y;
                                mmarker1 = NextMPVSList[0].MPVSLocation.X;
                                foreach (MPVSClass mclass in RightUpList)
                                {
                                    if (mclass.MPVSRowNumber > NextMPVSList[0].MPVSRowNumber & mclass.IsTheHeadPvCombiner)
                                    
                                        {
                                           if ( Math.Abs(mclass.MPVSLocation.Y - marker1) < RowDistance && Math.Abs(mclass.MPVSLocation.X - mmarker1) < NextHorDistance)
                                        {
                                            NextMPVSList.Add(mclass);
                                            marker1 = mclass.MPVSLocation.Y;
                                            mmarker1 = mclass.MPVSLocation.X;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region 逐个取出同一行的排汇柜，使用TGPVS-排汇柜算法来生成电缆的折线，仅连接远端的排汇柜                    
                    // The polyline starts at the box. CombinerRowNumber starts at the box's row
                    // and acts as the floor that any later search target must lie above. It
                    // carries over every iteration of the loop below, so each search only looks at
                    // rows above the previous pick.
                    List<XYZ> LineEndList = new List<XYZ>();
                    XYZ bcxyz;
                    int CombinerRowNumber;
                    LineEndList.Add(OneRowClass[0].MPVSLocation);
                    CombinerRowNumber = OneRowClass[0].MPVSRowNumber;

                    // Chain routing runs only while the box is more than CenterDistance from the
                    // target in X. A box already inside that band skips straight to the final
                    // legs, whatever its chain holds.
                    if (Math.Abs(LineEndList[LineEndList.Count - 1].X - MPVSLocation.X) > CenterDistance)
                    {
                        XYZ Dotpanduan1 = LineEndList[LineEndList.Count - 1];
                        // Each chain entry supplies newdot, the point being approached. The leg
                        // actually drawn may head to a different box, Dotfind, picked by the
                        // search inside.
                        for (int i = 0; i < NextMPVSList.Count; i++)
                        {
                            // newdot takes the Z of the current point, so the 1-unit test below
                            // compares plan positions at one height, and every intermediate point
                            // keeps the box's Z. Entries within 1 unit of the current point are
                            // skipped.
                            XYZ newdot = new XYZ(NextMPVSList[i].MPVSLocation.X, NextMPVSList[i].MPVSLocation.Y, Dotpanduan1.Z);
                            if (newdot.DistanceTo(Dotpanduan1) > 1)
                            {
                                //对排汇柜方向件进行判定
                                #region 如果第一个点的直线方向的X坐标更小的话
                                if (Dotpanduan1.X < newdot.X)
                                {
                                    #region 找到下一个行的满足坐标的排汇柜
                                    XYZ Dotfind = new XYZ();
                                    double fmin = 9999999;
                                    MPVSClass findpvmclass = null;
                                    foreach (MPVSClass mclass in NextMPVSList)
                                    {
                                        // Candidates are chain leads in a row above
                                        // CombinerRowNumber and outside the row of the chain's
                                        // last entry. The final entry is therefore never a search
                                        // target and is only approached as newdot, in the
                                        // not-found branch. CombinerRowNumber rises inside this
                                        // loop at each improvement, so a later candidate replaces
                                        // the best only if it is both closer to the current point
                                        // and in a still higher row.
                                        if (mclass.MPVSRowNumber > CombinerRowNumber && mclass.IsTheHeadPvCombiner&&mclass.MPVSRowNumber!=NextMPVSList[NextMPVSList.Count-1].MPVSRowNumber)
                                        {
                                            double tepmDistance = mclass.MPVSLocation.DistanceTo(Dotpanduan1);
                                            if (tepmDistance < fmin)
                                            {
                                                CombinerRowNumber = mclass.MPVSRowNumber;
                                                fmin = tepmDistance;
                                                findpvmclass = mclass;
                                                Dotfind = mclass.MPVSLocation;
                                            }
                                        }
                                    }
                                    #endregion
                                    #region 如果这个点的横坐标与锁定的排汇柜横坐标更近，则先转排汇柜X，再转PVS的Y
                                    // findpvmclass stays null when no target was found, whatever
                                    // the X of a found one.
                                    if (findpvmclass != null)
                                    {
                                        // The leg shape depends on which offset to the target is
                                        // smaller. For example, from (0,0) to a target at (10,40),
                                        // the X gap 10 is below the Y gap 40, so (10,0) and
                                        // (10,40) are added, running along X first. A target at
                                        // (40,10) instead takes the else branch and gives (0,10)
                                        // then (40,10).
                                        if (Math.Abs(Dotpanduan1.X - Dotfind.X) < Math.Abs(Dotpanduan1.Y - Dotfind.Y))
                                        {
                                            // When the target lies within CenterDistance of the
                                            // inverter's Y, the path does not reach the target. A
                                            // single vertical leg drops onto the inverter's Y line
                                            // at the current X, and the next chain entry is
                                            // approached from there.
                                            if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(Dotfind.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                            }
                                            
                                        }
                                        else//不然就先转Y，再转X
                                        {
                                            // Same inverter-Y shortcut; otherwise a vertical leg
                                            // to the target's Y, then a horizontal leg to the
                                            // target.
                                            if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                            }
                                                else
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, Dotfind.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                            }
                                        }
                                    } 
                                    #endregion
                                    //如果数据不正确，或者达到最大值，则后面同样方法来获得下一条pvc方向线路，仅确保y值连接正常
                                    #region 数据不正确，或者达到最大值
                                    if (findpvmclass == null)
                                    {
                                        // Without a search target the path heads for newdot
                                        // itself. Here the leg order is chosen from newdot's
                                        // offsets to the inverter, not to the current point: when
                                        // newdot is closer to the inverter in X than in Y, the
                                        // path crosses to newdot's X first; otherwise it moves to
                                        // newdot's Y first.
                                        if (Math.Abs(newdot.X - MPVSLocation.X) < Math.Abs(newdot.Y - MPVSLocation.Y))
                                        {
                                            // A newdot near the inverter's Y line ends this step
                                            // on that line at the current X.
                                            if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(newdot.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                            }
                                        }
                                        else//不然就先转Y，再转X
                                        {
                                            // In this branch, a newdot near the inverter's Y gives
                                            // only a vertical leg to newdot's Y. The horizontal
                                            // gap is left to later steps or to the final legs.
                                            if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                            }
                                        }
                                    } 
                                    #endregion
                                    // The current point moves to the last added point. The
                                    // leftward test below uses this moved point, so one pass can
                                    // draw a rightward step and then a leftward one.
                                    Dotpanduan1 = LineEndList[LineEndList.Count - 1];
                                }
                                #endregion
                                #region 如果第一个点的横坐标比第二个点大
                                // Runs for targets left of the possibly moved current point. When
                                // the two X values are equal, neither block runs for this entry.
                                if (Dotpanduan1.X > newdot.X)
                                {
                                    XYZ Dotfind = new XYZ();
                                    double fmin = 9999999;
                                    MPVSClass findpvmclass = null;
                                    #region 逻辑同右下包括
                                    // Same candidate search as the rightward block, still raising
                                    // the shared CombinerRowNumber.
                                    foreach (MPVSClass mclass in NextMPVSList)
                                    {
                                        if (mclass.MPVSRowNumber > CombinerRowNumber && mclass.IsTheHeadPvCombiner && mclass.MPVSRowNumber != NextMPVSList[NextMPVSList.Count-1].MPVSRowNumber)
                                        {
                                            double tepmDistance = mclass.MPVSLocation.DistanceTo(Dotpanduan1);
                                            if (tepmDistance < fmin)
                                            {
                                                CombinerRowNumber = mclass.MPVSRowNumber;
                                                fmin = tepmDistance;
                                                findpvmclass = mclass;
                                                Dotfind = mclass.MPVSLocation;
                                            }
                                        }
                                    }
                                    if (findpvmclass != null)
                                    {
                                        // Same shape choice as the rightward block, checked
                                        // against Dotfind, with an extra inverter-X shortcut
                                        // before the two-leg route.
                                        if (Math.Abs(Dotpanduan1.X - Dotfind.X) < Math.Abs(Dotpanduan1.Y - Dotfind.Y))
                                        {
                                            if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                            }
                                            // Otherwise, in the leftward case, a box whose X is
                                            // already within CenterDistance of the inverter sends the
                                            // path horizontally to the inverter's X line instead of
                                            // toward the target.
                                            else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(Dotfind.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                            }
                                            else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, Dotfind.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                            }

                                        }
                                    }
                                    // Not-found route for the leftward case. It tests the
                                    // inverter-Y shortcut first, then the inverter-X shortcut,
                                    // then draws two legs to newdot.
                                    if (findpvmclass == null)
                                    {
                                        if (Math.Abs(newdot.X - MPVSLocation.X) < Math.Abs(newdot.Y - MPVSLocation.Y))
                                        {
                                            if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                            }
                                            else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                            {
                                                // Shortcut for a newdot already near the inverter's
                                                // X: the path runs horizontally onto the inverter's
                                                // X line at the current Y.
                                                LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(newdot.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                            }
                                        }
                                        else//不然就先转Y，再转X
                                        {
                                            if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                            }
                                            else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                            {
                                                LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                            }
                                            else
                                            {
                                                LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                                LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                            }
                                        }
                                        } 
                                    #endregion
                                    // Advance the current point so the next chain entry is
                                    // measured from the end of this step.
                                    Dotpanduan1 = LineEndList[LineEndList.Count - 1];
                                }

                                #endregion
                                // Routing stops as soon as the path's last X is within
                                // CenterDistance of the inverter's X, and the remaining chain
                                // entries are not visited. For example, with the inverter at X 100
                                // and CenterDistance 5, a step ending at X 97 stops the loop.
                                if (Math.Abs(LineEndList[LineEndList.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                {
                                    break;
                                }

                            }
                        }
                    }

                    // bcxyz is the end of the routed part. With an empty chain, or a box already
                    // near the inverter's X, it is the box itself.
                    bcxyz = LineEndList[LineEndList.Count - 1];
                    #region 逆变器居中
                    //最后一个点是新的第一个
                    if (MPVSLocation.Y > bcxyz.Y)
                    {
                        // When the inverter lies above the last point, the cable runs horizontally
                        // to the inverter's X at the last point's Y, then vertically to the
                        // inverter. For example, from (0,0) to an inverter at (100,50) the added
                        // points are (100,0) and (100,50). The inverter location is appended as
                        // given, so only this final point can differ in Z from the rest.
                        if (Math.Abs(bcxyz.X - MPVSLocation.X) > Math.Abs(bcxyz.Y - MPVSLocation.Y))
                        {
                            LineEndList.Add(new XYZ(MPVSLocation.X, bcxyz.Y,bcxyz.Z));
                            LineEndList.Add(MPVSLocation);
                        }
                        else
                        {
                            LineEndList.Add(new XYZ(MPVSLocation.X, bcxyz.Y, bcxyz.Z));
                            LineEndList.Add(MPVSLocation);
                        }
                    }
                    //最后一个点是新的第二个
                    else
                    {
                        // With the inverter at or below the last point, a vertical leg at the last
                        // point's X reaches the inverter's Y, then a horizontal leg ends at the
                        // inverter. From (0,80) to (100,50) this adds (0,50) and (100,50).
                        if (Math.Abs(bcxyz.X - MPVSLocation.X) > Math.Abs(bcxyz.Y - MPVSLocation.Y))
                        {
                            LineEndList.Add(new XYZ(bcxyz.X, MPVSLocation.Y, bcxyz.Z));
                            LineEndList.Add(MPVSLocation);
                        }
                        else
                        {
                            LineEndList.Add(new XYZ(bcxyz.X, MPVSLocation.Y, bcxyz.Z));
                            LineEndList.Add(MPVSLocation);
                        }
                    } 
                    #endregion
                    string SingleName;
                    // The name uses the first four characters of the box code. MPVSCode must be at
                    // least four characters long or Substring throws ArgumentOutOfRangeException.
                    // Boxes whose codes share those four characters get the same name.
                    SingleName = "Cable_" + OneRowClass[0].MPVSCode.Substring(0, 4);
                    List<XYZ> DepthList;
                    // The finished points, CableDepth and MinestDistance go to CaculateDepth. Its
                    // result is passed with the same points and the Revit document to
                    // CreateRfaLine.
                    DepthList = CaculateDepth(Revit_Doc,LineEndList, CableDepth, MinestDistance);
                    CreateRfaLine(Revit_Doc, SingleName, LineEndList, DepthList); 
                    #endregion

                }

                #region 针对不同行的电缆连线来实现竖向的电缆连接，需要想清楚跳转的关系
                // Rows of several boxes route one cable per box. A box that is not the lead goes
                // through the row's lead first.
                if (OneRowClass.Count > 1)
                {
                    for (int k = 0; k < OneRowClass.Count; k++)
                    {
                        List<MPVSClass> NextMPVSList = new List<MPVSClass>();
                        double marker1;  //marker1+1为MPVS的排数，marker为Y方向距离，mmarker1为电缆连线的marker
                        double mmarker1;
                        // The markers start at box k even when the lead is placed first in the
                        // list, so the scan below measures distances from box k, not from the
                        // lead.
                        marker1 = OneRowClass[k].MPVSLocation.Y;
                        mmarker1 = OneRowClass[k].MPVSLocation.X;
                        // A box that is not the lead first heads to the lead of the row, and after
                        // that follows the lead-box chain.
                        if (!OneRowClass[k].IsTheHeadPvCombiner)
                        {
                            // Find returns the first flagged lead of the row in list order.
                            NextMPVSList.Add(OneRowClass.Find(m => m.IsTheHeadPvCombiner));
                        }
                        #region 确定纵向每行的最终要连接的排汇柜
                        // Unlike the single-box scan, only lead boxes are accepted here. A
                        // non-lead box in range never joins the chain, and no extra lookup of its
                        // row's lead is made.
                        foreach (MPVSClass mclass in RightUpList)
                        {
                            if (mclass.MPVSRowNumber > j & mclass.IsTheHeadPvCombiner)
                            {
                                if (Math.Abs(mclass.MPVSLocation.Y - marker1) < RowDistance && Math.Abs(mclass.MPVSLocation.X - mmarker1) < NextHorDistance)
                                {
                                    NextMPVSList.Add(mclass);
                                    marker1 = mclass.MPVSLocation.Y;
                                    mmarker1 = mclass.MPVSLocation.X;
                                }
                            }
                        }
                        // The list can be empty here only when box k is the lead, since every
                        // other box already holds the row's lead.
                        if (NextMPVSList.Count == 0)
                        {
                            // The distance test uses OneRowClass[0], the row's first box in list
                            // order, rather than box k, to decide whether the fallback is tried.
                            if ((Math.Abs(OneRowClass[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(OneRowClass[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance))
                            {
                                foreach (MPVSClass mclass in RightUpList)
                                {
                                    if (mclass.MPVSRowNumber == j - 1 & mclass.IsTheHeadPvCombiner)
                                    {
                                        // Unlike the single-box case, the fallback lead in row j -
                                        // 1 must also lie within NextHorDistance of box k in X,
                                        // besides being within 20 units in Y.
                                        if (Math.Abs(mclass.MPVSLocation.Y - marker1) < 20 && Math.Abs(mclass.MPVSLocation.X - mmarker1) < NextHorDistance)
                                        {
                                            NextMPVSList.Add(mclass);
                                            marker1 = mclass.MPVSLocation.Y;
                                            mmarker1 = mclass.MPVSLocation.X;
                                            break;
                                        }
                                    }
                                }
                                // As in the single-box case, markers reset to the fallback lead
                                // and chaining continues through leads of higher rows.
                                if (NextMPVSList.Count > 0)
                                {
                                    marker1 = NextMPVSList[0].MPVSLocation.Y;
                                    mmarker1 = NextMPVSList[0].MPVSLocation.X;
                                    foreach (MPVSClass mclass in RightUpList)
                                    {
                                        if (mclass.MPVSRowNumber > NextMPVSList[0].MPVSRowNumber & mclass.IsTheHeadPvCombiner)
                                        {
                                            if (Math.Abs(mclass.MPVSLocation.Y - marker1) < RowDistance && Math.Abs(mclass.MPVSLocation.X - mmarker1) < NextHorDistance)
                                            {
                                                NextMPVSList.Add(mclass);
                                                marker1 = mclass.MPVSLocation.Y;
                                                mmarker1 = mclass.MPVSLocation.X;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        #region 逐个取出同一行的排汇柜，使用TGPVS-排汇柜算法来生成电缆的折线，仅连接远端的排汇柜
                        // Same path construction as the single-box case, starting from box k with
                        // CombinerRowNumber at its row.
                        List<XYZ> LineEndList = new List<XYZ>();
                        XYZ bcxyz;
                        int CombinerRowNumber;
                        LineEndList.Add(OneRowClass[k].MPVSLocation);
                        CombinerRowNumber = OneRowClass[k].MPVSRowNumber;

                        // Box k skips chain routing when its X is already within CenterDistance of
                        // the inverter's X.
                        if (Math.Abs(LineEndList[LineEndList.Count - 1].X - MPVSLocation.X) > CenterDistance)
                        {
                            XYZ Dotpanduan1 = LineEndList[LineEndList.Count - 1];
                            // For a non-lead box the first entry is its row's lead, which lies at
                            // or left of the box in X, so the leftward block handles it. The
                            // lead's row is not above CombinerRowNumber, so the lead is approached
                            // directly only when the search finds no higher-row lead.
                            for (int x = 0; x < NextMPVSList.Count; x++)
                            {
                                XYZ newdot = new XYZ(NextMPVSList[x].MPVSLocation.X, NextMPVSList[x].MPVSLocation.Y, Dotpanduan1.Z);
                                if (newdot.DistanceTo(Dotpanduan1) > 1)
                                {
                                    //对排汇柜方向件进行判定
                                    #region 如果第一个点的直线方向的X坐标更小的话
                                    if (Dotpanduan1.X < newdot.X)
                                    {
                                        #region 找到下一个行的满足坐标的排汇柜
                                        XYZ Dotfind = new XYZ();
                                        double fmin = 9999999;
                                        MPVSClass findpvmclass = null;
                                        // Same search as the single-box case. It starts from box
                                        // k's row and excludes the row of the chain's last entry.
                                        foreach (MPVSClass mclass in NextMPVSList)
                                        {
                                            if (mclass.MPVSRowNumber > CombinerRowNumber && mclass.IsTheHeadPvCombiner && mclass.MPVSRowNumber != NextMPVSList[NextMPVSList.Count-1].MPVSRowNumber)
                                            {
                                                double tepmDistance = mclass.MPVSLocation.DistanceTo(Dotpanduan1);
                                                if (tepmDistance < fmin)
                                                {
                                                    CombinerRowNumber = mclass.MPVSRowNumber;
                                                    fmin = tepmDistance;
                                                    findpvmclass = mclass;
                                                    Dotfind = mclass.MPVSLocation;
                                                }
                                            }
                                        }
                                        #endregion
                                        #region 如果这个点的横坐标与锁定的排汇柜横坐标更近，则先转排汇柜X，再转PVS的Y
                                        if (findpvmclass != null)
                                        {
                                            // Same shape choice, checked against Dotfind.
                                            if (Math.Abs(Dotpanduan1.X - Dotfind.X) < Math.Abs(Dotpanduan1.Y - Dotfind.Y))
                                            {
                                                if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                                }
                                                // Otherwise, in the rightward case of this branch, a
                                                // chained box already within CenterDistance of the
                                                // inverter in X sends the path horizontally onto the
                                                // inverter's X line.
                                                else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(Dotfind.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                                }
                                            }
                                            else//不然就先转Y，再转X
                                            {
                                                if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                                }
                                                else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, Dotfind.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                                }
                                            }
                                        }
                                        #endregion
                                        //如果数据不正确，或者达到最大值，则后面同样方法来获得下一条pvc方向线路，仅确保y值连接正常
                                        #region 数据不正确，或者达到最大值
                                        if (findpvmclass == null)
                                        {
                                            // Leg order is picked from newdot's offsets to the
                                            // inverter, as in the single-box case, with the
                                            // inverter-X shortcut added.
                                            if (Math.Abs(newdot.X - MPVSLocation.X) < Math.Abs(newdot.Y - MPVSLocation.Y))
                                            {
                                                if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                                }
                                                else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(newdot.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                                }
                                            }
                                            else//不然就先转Y，再转X
                                            {
                                                if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                                }
                                                else if (Math.Abs(newdot.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(MPVSLocation.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                                }
                                            }
                                        }
                                        #endregion
                                        // Advance the current point; the leftward test below
                                        // compares against it.
                                        Dotpanduan1 = LineEndList[LineEndList.Count - 1];
                                    }
                                    #endregion
                                    #region 如果第一个点的横坐标比第二个点大
                                    // The leftward block in this case has no inverter-X shortcut.
                                    // Its steps end on the inverter's Y line, on newdot's Y line,
                                    // at the target or at newdot.
                                    if (Dotpanduan1.X > newdot.X)
                                    {
                                        XYZ Dotfind = new XYZ();
                                        double fmin = 9999999;
                                        MPVSClass findpvmclass = null;
                                        #region 逻辑同右下包括
                                        foreach (MPVSClass mclass in NextMPVSList)
                                        {
                                            // Same candidate rule; CombinerRowNumber keeps rising
                                            // across both blocks and across all chain entries.
                                            if (mclass.MPVSRowNumber > CombinerRowNumber && mclass.IsTheHeadPvCombiner && mclass.MPVSRowNumber != NextMPVSList[NextMPVSList.Count - 1].MPVSRowNumber)
                                            {
                                                double tepmDistance = mclass.MPVSLocation.DistanceTo(Dotpanduan1);
                                                if (tepmDistance < fmin)
                                                {
                                                    CombinerRowNumber = mclass.MPVSRowNumber;
                                                    fmin = tepmDistance;
                                                    findpvmclass = mclass;
                                                    Dotfind = mclass.MPVSLocation;
                                                }
                                            }
                                        }
                                        if (findpvmclass != null)
                                        {
                                            if (Math.Abs(Dotpanduan1.X - Dotfind.X) < Math.Abs(Dotpanduan1.Y - Dotfind.Y))
                                            {
                                                if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(Dotfind.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(Dotfind.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, Dotfind.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(Dotfind.X, Dotfind.Y, Dotpanduan1.Z));
                                                }

                                            }
                                        }
                                        // Not-found route toward newdot, with leg order taken from
                                        // newdot's offsets to the inverter.
                                        if (findpvmclass == null)
                                        {
                                            if (Math.Abs(newdot.X - MPVSLocation.X) < Math.Abs(newdot.Y - MPVSLocation.Y))
                                            {
                                                if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, MPVSLocation.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(newdot.X, Dotpanduan1.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                                }
                                            }
                                            else//不然就先转Y，再转X
                                            {
                                                if (Math.Abs(newdot.Y - MPVSLocation.Y) < CenterDistance)
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                                }
                                                else
                                                {
                                                    LineEndList.Add(new XYZ(Dotpanduan1.X, newdot.Y, Dotpanduan1.Z));
                                                    LineEndList.Add(new XYZ(newdot.X, newdot.Y, Dotpanduan1.Z));
                                                }
                                            }
                                        }
                                        #endregion
                                        // Advance the current point for the next chain entry.
                                        Dotpanduan1 = LineEndList[LineEndList.Count - 1];
                                    }

                                    #endregion
                                    // Same early stop once the path's X reaches the inverter's X
                                    // band.
                                    if (Math.Abs(LineEndList[LineEndList.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {
                                        break;
                                    }

                                }
                            }
                        }

                        // End of the routed part for box k, or box k itself when no step was
                        // drawn.
                        bcxyz = LineEndList[LineEndList.Count - 1];
                        #region 逆变器居中
                        //最后一个点是新的第一个
                        if (Math.Abs(bcxyz.X - MPVSLocation.X) > Math.Abs(bcxyz.Y - MPVSLocation.Y))
                        {
                            // Every cable in a multi-box row ends with a vertical leg at the last
                            // point's X to the inverter's Y, then a horizontal leg, whichever side
                            // the inverter is on. From (20,0) to an inverter at (100,50) this adds
                            // (20,50) and (100,50).
                            LineEndList.Add(new XYZ(bcxyz.X, MPVSLocation.Y, bcxyz.Z));
                            LineEndList.Add(MPVSLocation);
                        }
                        else
                        {
                            LineEndList.Add(new XYZ(bcxyz.X, MPVSLocation.Y, bcxyz.Z));
                            LineEndList.Add(MPVSLocation);
                        }
                        #endregion
                        string SingleName;
                        // Named from the first four characters of box k's code, so boxes of one
                        // row whose codes share that prefix get identical names.
                        SingleName = "Cable_" + OneRowClass[k].MPVSCode.Substring(0, 4);
                        List<XYZ> DepthList;
                        // Depth calculation and line creation as in the single-box case, once for
                        // each box of the row.
                        DepthList = CaculateDepth(Revit_Doc, LineEndList, CableDepth, MinestDistance);
                        CreateRfaLine(Revit_Doc, SingleName, LineEndList, DepthList);
                        #endregion
                    }
                }
                #endregion
            }
            #endregion

        }
    }
}

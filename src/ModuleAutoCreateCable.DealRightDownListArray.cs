/*
 * Routes cable polylines from the boxes in the shared RightDownList to one end point,
 * MPVSLocation, and hands each path to CreateRfaLine. A first pass groups the list into rows by Y,
 * writing MPVSRowNumber on every box, then flags one head box per row through IsTheHeadPvCombiner.
 * A second pass walks the rows in order; each box gathers a chain of boxes from later rows that
 * lie within RowDistance in Y and NextHorDistance in X of the previous link, and the path follows
 * that chain with right-angle steps until its X is within CenterDistance of the end point. Every
 * path closes with a two-leg dogleg to MPVSLocation, goes with CableDepth and MinestDistance
 * through CaculateDepth, and both lists go to CreateRfaLine. Row numbers and head flags are
 * written by the first pass and read by the second, so the two passes must run in this order.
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
        /// Works on the shared RightDownList field, whose boxes it both updates and routes from;
        /// MPVSLocation is the end point every cable runs to. RowDistance and NextHorDistance are
        /// the Y and X tolerances for chaining one box to the next, CenterDistance is how close in
        /// X a path must come before it stops following links, and ColDistance is the X offset left
        /// of a row head used by non-head boxes.
        /// </summary>
        private void DealRightDownListArray( Document Revit_Doc,double RowDistance, double ColDistance, XYZ MPVSLocation, double CenterDistance, string invertername, List<DirectShape> pvModules, double NextHorDistance)
        {
            if (!(pvModules.Count < 0))
            {
                
               
                        // templocY holds the Y of the previous box and num the current row number,
                        // which after the loop equals the number of rows; rows are numbered from
                        // 1, so no box carries row 0.
                        double templocY = 0;
                        int num = 0;
                        foreach (MPVSClass mpv in RightDownList)
                        {
                            // Row numbers depend on list order. A new row starts only when Y jumps
                            // by more than half of RowMinestDistance from the previous box, so
                            // RightDownList must already be sorted by Y. If it is unsorted, boxes
                            // in one physical row can get several numbers. The first box always
                            // starts row 1.
                            if (num == 0 || Math.Abs(mpv.MPVSLocation.Y - templocY) > RowMinestDistance / 2.0)
                            {
                                templocY = mpv.MPVSLocation.Y;
                                num++;
                                mpv.MPVSRowNumber = num;
                            }
                            else
                            {
                                mpv.MPVSRowNumber = num;
                                // templocY follows every box, not the first box of the row, so a
                                // slow drift stays in one row: with RowMinestDistance 10, boxes at
                                // Y 0, 4, 8 and 12 differ by 4 at each step, under the limit of 5,
                                // and all get row 1 though the row spans 12.
                                templocY = mpv.MPVSLocation.Y;
                            }
                        }

                        // Picks one head per row: a lone box is its own head, otherwise the box
                        // with the smallest X. The comparison is strict, so when two boxes share
                        // that X the first in list order wins. This pass only sets flags to true.
                        for (int k1 = 1; k1 < num + 1; k1++)
                        {
                            List<MPVSClass> TempList = new List<MPVSClass>();
                            foreach (MPVSClass mpv in RightDownList)
                            {
                                if (mpv.MPVSRowNumber == k1)
                                {
                                    TempList.Add(mpv);
                                }
                            }
                            if (TempList.Count == 1)
                            {
                                TempList[0].IsTheHeadPvCombiner = true;
                            }
                            if (TempList.Count > 1)
                            {
                                double TempMinest = 9999999;
                                MPVSClass mpvClass = null;
                                foreach (MPVSClass mpv in TempList)
                                {
                                    if (mpv.MPVSLocation.X < TempMinest)
                                    {
                                        TempMinest = mpv.MPVSLocation.X;
                                        mpvClass = mpv;
                                    }
                                }
                                mpvClass.IsTheHeadPvCombiner = true;
                            }
                        }

                
                // Second pass over rows 1 to num; each row is rebuilt from RightDownList as
                // TempList in list order, so TempList[0] is the row's first listed box, not
                // necessarily its head.
                for (int i1 = 1; i1 < num + 1; i1++)
                {
                    List<MPVSClass> TempList = new List<MPVSClass>();
                    foreach (MPVSClass mpv in RightDownList)
                    {
                        if (mpv.MPVSRowNumber == i1)
                        {
                            TempList.Add(mpv);
                        }
                    }
                    // A row of one box: the first pass made it the head, so the inner test holds
                    // and one cable is drawn from it.
                    if (TempList.Count == 1)
                    {
                        if (TempList[0].IsTheHeadPvCombiner)
                        {
                            
                            // Builds the chain of boxes in later rows, in RightDownList order. A
                            // box joins when it lies within RowDistance in Y and NextHorDistance
                            // in X of the last linked point, which then moves to it; a box passed
                            // over early is not revisited, so the chain depends on list order.
                            List<MPVSClass> LinkList = new List<MPVSClass>();
                            double LastY = TempList[0].MPVSLocation.Y;
                            double LastX = TempList[0].MPVSLocation.X;
                            foreach (MPVSClass mpv in RightDownList)
                            {
                                if (mpv.MPVSRowNumber > i1)
                                {
                                    if (Math.Abs(mpv.MPVSLocation.Y - LastY) < RowDistance && Math.Abs(mpv.MPVSLocation.X - LastX) < NextHorDistance)
                                    {
                                        LinkList.Add(mpv);
                                        LastY = mpv.MPVSLocation.Y;
                                        LastX = mpv.MPVSLocation.X;
                                        // When the joined box is not its row's head, the first
                                        // head in that row is appended as well and becomes the
                                        // last linked point, so the chain continues from the head
                                        // rather than from the box.
                                        if (!mpv.IsTheHeadPvCombiner)
                                        {
                                            foreach (MPVSClass mpv1 in RightDownList)
                                            {
                                                if (mpv1.MPVSRowNumber == mpv.MPVSRowNumber && mpv1.IsTheHeadPvCombiner)
                                                {
                                                    LinkList.Add(mpv1);
                                                    LastY = mpv1.MPVSLocation.Y;
                                                    LastX = mpv1.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                }
                            }



                            // Fallback when no later row chained on and the box is beyond
                            // RowDistance in Y or NextHorDistance in X of the end point: look for
                            // a head in the row just before, within 20 in Y of the box. For row 1
                            // this finds nothing, since no box has row 0.
                            if (LinkList.Count == 0)
                            {
                                if (Math.Abs(TempList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(TempList[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                                {
                                    foreach (MPVSClass mpv in RightDownList)
                                    {
                                        if (mpv.MPVSRowNumber == i1 - 1 && mpv.IsTheHeadPvCombiner)
                                        {
                                            if (Math.Abs(mpv.MPVSLocation.Y - LastY) < 20)
                                            {
                                                LinkList.Add(mpv);
                                                LastY = mpv.MPVSLocation.Y;
                                                LastX = mpv.MPVSLocation.X;
                                                break;
                                            }
                                        }
                                    }
                                    // Restarts the chain from the previous-row head and extends it
                                    // through heads of the rows after that one; those rows include
                                    // i1 itself, so the starting box can appear in its own chain.
                                    if (LinkList.Count > 0)
                                    {
                                        LastY = LinkList[0].MPVSLocation.Y;
                                        LastX = LinkList[0].MPVSLocation.X;
                                        foreach (MPVSClass mpv in RightDownList)
                                        {
                                            if (mpv.MPVSRowNumber > LinkList[0].MPVSRowNumber && mpv.IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(mpv.MPVSLocation.Y - LastY) < RowDistance && Math.Abs(mpv.MPVSLocation.X - LastX) < NextHorDistance)
                                                {
                                                    LinkList.Add(mpv);
                                                    LastY = mpv.MPVSLocation.Y;
                                                    LastX = mpv.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            // The path starts at the box. Links are followed only while the path's
                            // X is more than CenterDistance from the end point's X, and the loop
                            // stops as soon as the last point comes within that distance.
                            List<XYZ> LineList_one = new List<XYZ>();
                            LineList_one.Add(TempList[0].MPVSLocation);
                            if (Math.Abs(LineList_one[LineList_one.Count-1].X - MPVSLocation.X)> CenterDistance)
                            {
                                XYZ lastLocation = LineList_one[LineList_one.Count - 1];
                                 for (int k1 = 0; k1 < LinkList.Count; k1++)
                                {
                                    XYZ loc1 = LinkList[k1].MPVSLocation;
                                    // Link to the left: first a vertical step to the link's Y at
                                    // the current X, then a horizontal step onto the link, but
                                    // only if the X gap is under NextHorDistance, the link is a
                                    // head, and it lies beyond CenterDistance of the end point in
                                    // both X and Y. Example: last point (50,0), link head (45,10),
                                    // NextHorDistance 10, link far from the end point: (50,10)
                                    // then (45,10) are added.
                                    if (lastLocation.X > loc1.X)
                                    {
                                        LineList_one.Add(new XYZ(lastLocation.X, loc1.Y, lastLocation.Z));
                                        
                                        if (Math.Abs(lastLocation.X - loc1.X) < NextHorDistance&& LinkList[k1].IsTheHeadPvCombiner)
                                        {
                                            if (Math.Abs(loc1.X - MPVSLocation.X) > CenterDistance&& Math.Abs(loc1.Y - MPVSLocation.Y) > CenterDistance)
                                            {
                                                LineList_one.Add(new XYZ(loc1.X, loc1.Y, lastLocation.Z));
                                            }
                                        }
                                        
                                        lastLocation = LineList_one[LineList_one.Count - 1];

                                    }
                                    // Link to the right: the vertical step is added only when the
                                    // end point's X is farther from the link than the path is, and
                                    // the step onto the link only when it is closer, so at most
                                    // one of the two is added. After the left branch
                                    // lastLocation.X is at or right of loc1.X, so both branches
                                    // never fire for one link, and a link at equal X adds nothing.
                                    if (lastLocation.X < loc1.X)
                                    {
                                        if (Math.Abs(MPVSLocation.X - loc1.X) > Math.Abs(lastLocation.X - loc1.X))
                                        {
                                            LineList_one.Add(new XYZ(lastLocation.X, loc1.Y, lastLocation.Z));
                                        }
                                        
                                        if (Math.Abs(lastLocation.X - loc1.X) < NextHorDistance && LinkList[k1].IsTheHeadPvCombiner && Math.Abs(MPVSLocation.X - loc1.X) < Math.Abs(lastLocation.X - loc1.X))
                                        {
                                            LineList_one.Add(new XYZ(loc1.X, loc1.Y, lastLocation.Z));
                                        }
                                       
                                        lastLocation = LineList_one[LineList_one.Count - 1];
                                    }
                                    if (Math.Abs(LineList_one[LineList_one.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {
                                        break;
                                    }
                                }
                            }
                           
                            // LineList_one always holds at least the start point, so the last
                            // index is valid. When the X offset to the end point exceeds the Y
                            // offset, the corner is taken at the path's X and the end point's Y,
                            // so the longer horizontal leg comes last; otherwise the corner is at
                            // the end point's X. Example: last (0,0), end (100,30) gives corner
                            // (0,30), then (100,30).
                            XYZ locationTry = LineList_one[LineList_one.Count - 1];
                            if (Math.Abs(locationTry.X - MPVSLocation.X) > Math.Abs(locationTry.Y - MPVSLocation.Y))
                            {
                                // Every intermediate point copies the starting box's Z, so only
                                // the final MPVSLocation can change height along the path.
                                XYZ loc = new XYZ(locationTry.X, MPVSLocation.Y, locationTry.Z);
                                LineList_one.Add(loc);
                                LineList_one.Add(MPVSLocation);
                            }
                            else
                            {
                                XYZ loc = new XYZ(MPVSLocation.X, locationTry.Y, locationTry.Z);
                                LineList_one.Add(loc);
                                LineList_one.Add(MPVSLocation);
                            }
                            
                            // The id is "Cable_" plus the first four characters of MPVSCode;
                            // Substring throws ArgumentOutOfRangeException for a code shorter than
                            // four characters, and boxes whose codes share those four characters
                            // get the same id.
                            string Cable_id = "Cable_" + TempList[0].MPVSCode.Substring(0,4);
                            // CaculateDepth gets the plan path with CableDepth and MinestDistance,
                            // and CreateRfaLine receives both the plan path and the list
                            // CaculateDepth returns.
                            List<XYZ> LineList_new = CaculateDepth(Revit_Doc, LineList_one, CableDepth, MinestDistance);
                            
                            
                            CreateRfaLine(Revit_Doc, Cable_id, LineList_one, LineList_new);
                        }

                    }
                    // Rows of several boxes: each box gets its own cable, built one way for the
                    // row head and another way for the other boxes.
                    if (TempList.Count > 1)
                    {
                        for (int ii = 0; ii < TempList.Count; ii++)
                        {
                            if (TempList[ii].IsTheHeadPvCombiner)
                            {
                                // Unlike the single-box case, the head chains only through heads
                                // of later rows, so a non-head box close by never joins and no
                                // jump to its row head happens.
                                List<MPVSClass> LinkList = new List<MPVSClass>();
                                double LastY = TempList[ii].MPVSLocation.Y;
                                double LastX = TempList[ii].MPVSLocation.X;
                                foreach (MPVSClass mpv in RightDownList)
                                {
                                    if (mpv.MPVSRowNumber > i1 && mpv.IsTheHeadPvCombiner)
                                    {
                                        if (Math.Abs(mpv.MPVSLocation.Y - LastY) < RowDistance&&Math.Abs(mpv.MPVSLocation.X - LastX)<NextHorDistance)
                                        {
                                            LinkList.Add(mpv);
                                            LastY = mpv.MPVSLocation.Y;
                                            LastX = mpv.MPVSLocation.X;
                                        }
                                    }
                                }


                                if (LinkList.Count == 0)
                                {
                                    // The fallback test measures TempList[0], the row's first
                                    // listed box, against the end point, while LastX and LastY
                                    // still hold this head's position. Here the previous-row head
                                    // must be within 20 in Y and also within NextHorDistance in X.
                                    if (Math.Abs(TempList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance || Math.Abs(TempList[0].MPVSLocation.X - MPVSLocation.X) > NextHorDistance)
                                    {
                                        foreach (MPVSClass mpv in RightDownList)
                                        {
                                            if (mpv.MPVSRowNumber == i1 - 1 && mpv.IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(mpv.MPVSLocation.Y - LastY) < 20 && Math.Abs(mpv.MPVSLocation.X - LastX) < NextHorDistance)
                                                {
                                                    LinkList.Add(mpv);
                                                    LastY = mpv.MPVSLocation.Y;
                                                    LastX = mpv.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }
                                        if (LinkList.Count > 0)
                                        {
                                            LastY = LinkList[0].MPVSLocation.Y;
                                            LastX = LinkList[0].MPVSLocation.X;
                                            foreach (MPVSClass mpv in RightDownList)
                                            {
                                                if (mpv.MPVSRowNumber > LinkList[0].MPVSRowNumber && mpv.IsTheHeadPvCombiner)
                                                {
                                                    if (Math.Abs(mpv.MPVSLocation.Y - LastY) < RowDistance && Math.Abs(mpv.MPVSLocation.X - LastX) < NextHorDistance)
                                                    {
                                                        LinkList.Add(mpv);
                                                        LastY = mpv.MPVSLocation.Y;
                                                        LastX = mpv.MPVSLocation.X;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }

                                
                                // Head path: a link to the right is stepped onto, vertically then
                                // horizontally, only when the X gap is under NextHorDistance, the
                                // link is a head and it lies beyond CenterDistance of the end
                                // point in both axes; otherwise no point is added for that link.
                                List<XYZ> LineList = new List<XYZ>();
                                LineList.Add(TempList[ii].MPVSLocation);
                                if (Math.Abs(LineList[LineList.Count - 1].X - MPVSLocation.X) > CenterDistance)
                                {
                                    XYZ lastLocation = LineList[LineList.Count - 1];
                                    

                                    for (int k1 =0; k1 < LinkList.Count; k1++)
                                    {
                                        XYZ loc1 = LinkList[k1].MPVSLocation;
                                        if (lastLocation.X < loc1.X)
                                        {
                                            if (Math.Abs(lastLocation.X - loc1.X) < NextHorDistance && LinkList[k1].IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(loc1.X - MPVSLocation.X) > CenterDistance && Math.Abs(loc1.Y - MPVSLocation.Y) > CenterDistance)
                                                {
                                                    LineList.Add(new XYZ(lastLocation.X, loc1.Y, lastLocation.Z));
                                                    LineList.Add(new XYZ(loc1.X, loc1.Y, lastLocation.Z));
                                                }
                                            }


                                            lastLocation = LineList[LineList.Count - 1];
                                            

                                        }
                                       
                                        // Link to the left: the path runs horizontally to the
                                        // link's X first, then vertically to its Y, the reverse of
                                        // the order used for a lone box.
                                        if (lastLocation.X > loc1.X)
                                        {
                                            LineList.Add(new XYZ(loc1.X, lastLocation.Y, lastLocation.Z));
                                            LineList.Add(new XYZ(loc1.X, loc1.Y, lastLocation.Z));
                                        }
                                        
                                        if (Math.Abs(LineList[LineList.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                       
                                    }
                                }
                                XYZ locationTry = LineList[LineList.Count-1];
                                if (Math.Abs(locationTry.X - MPVSLocation.X) > Math.Abs(locationTry.Y - MPVSLocation.Y))
                                {
                                    XYZ loc = new XYZ(locationTry.X, MPVSLocation.Y, locationTry.Z);
                                    LineList.Add(loc);
                                    LineList.Add(MPVSLocation);
                                }
                                else
                                {
                                    XYZ loc = new XYZ(MPVSLocation.X, locationTry.Y, locationTry.Z);
                                    LineList.Add(loc);
                                    LineList.Add(MPVSLocation);
                                }
                               
                                // Same id rule and depth step as for a lone box, keyed on this
                                // head's own code.
                                string Cable_id = "Cable_" + TempList[ii].MPVSCode.Substring(0, 4);
                                List<XYZ> LineList_new = CaculateDepth(Revit_Doc, LineList, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, Cable_id, LineList, LineList_new);
                            }
                            // Non-head box: the row's first flagged box in list order serves as
                            // head; if none is flagged, the box stands in as its own head, which
                            // puts it at distance zero from itself and skips the approach leg
                            // below.
                            if (!TempList[ii].IsTheHeadPvCombiner)
                            {
                                MPVSClass TheHeadPV = null;
                                bool flag = false;
                                foreach (MPVSClass mpv1 in TempList)
                                {
                                    if (mpv1.IsTheHeadPvCombiner)
                                    {
                                        TheHeadPV = mpv1;
                                        flag = true;
                                        break;
                                    }
                                }
                                if (!flag)
                                {
                                    TheHeadPV = TempList[ii];
                                }


                                // The chain starts from the head's position, not this box's, and
                                // passes only through heads of later rows.
                                List<MPVSClass> LinkList = new List<MPVSClass>();
                                double LastY = TheHeadPV.MPVSLocation.Y;
                                double LastX = TheHeadPV.MPVSLocation.X;
                                foreach (MPVSClass mpv in RightDownList)
                                {
                                    if (mpv.MPVSRowNumber > i1 && mpv.IsTheHeadPvCombiner)
                                    {
                                        if (Math.Abs(mpv.MPVSLocation.Y - LastY) < RowDistance&&Math.Abs(mpv.MPVSLocation.X - LastX) <NextHorDistance)
                                        {
                                            LinkList.Add(mpv);
                                            LastY = mpv.MPVSLocation.Y;
                                            LastX = mpv.MPVSLocation.X;
                                        }
                                    }
                                }
                                if (LinkList.Count == 0)
                                {
                                    if (Math.Abs(TempList[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance)
                                    {
                                        foreach (MPVSClass mpv in RightDownList)
                                        {
                                            if (mpv.MPVSRowNumber > i1 && mpv.IsTheHeadPvCombiner)
                                            {
                                                if (Math.Abs(mpv.MPVSLocation.Y - LastY) < RowDistance && Math.Abs(mpv.MPVSLocation.X - LastX) < NextHorDistance)
                                                {
                                                    LinkList.Add(mpv);
                                                    LastY = mpv.MPVSLocation.Y;
                                                    LastX = mpv.MPVSLocation.X;
                                                }
                                            }
                                            
                                        }

                                    }
                                        
                                }



                                List<XYZ> LineList = new List<XYZ>();
                                LineList.Add(TempList[ii].MPVSLocation);
                                // Approach leg toward the head, added only when the box is more
                                // than 5 from it (straight-line XYZ distance) and beyond
                                // CenterDistance of the end point in both X and Y. The leg ends
                                // ColDistance to the left of the head's X.
                                if (TempList[ii].MPVSLocation.DistanceTo(TheHeadPV.MPVSLocation) >5)
                                {
                                    if (Math.Abs(TempList[ii].MPVSLocation.X - MPVSLocation.X) > CenterDistance && Math.Abs(TempList[ii].MPVSLocation.Y - MPVSLocation.Y) > CenterDistance)
                                    {


                                        //Below Calculate the cable line should connect with the Head pv or not.
                                        if (TheHeadPV.MPVSLocation.Y < TempList[ii].MPVSLocation.Y)
                                        {
                                            // Head below the box: one horizontal leg at the box's
                                            // Y. Example: box (50,30), head (10,20), ColDistance 2
                                            // gives the point (8,30).
                                            XYZ loc = new XYZ(TheHeadPV.MPVSLocation.X - ColDistance, TempList[ii].MPVSLocation.Y, TempList[ii].MPVSLocation.Z);
                                            LineList.Add(loc);
                                        }
                                        else
                                        {
                                            // Head at or above the box's Y: a vertical leg at the
                                            // box's X to the head's Y, then a horizontal leg to
                                            // the head's X minus ColDistance. With box (50,20),
                                            // head (10,25) and ColDistance 2, this adds (50,25)
                                            // then (8,25).
                                            LineList.Add(new XYZ(TempList[ii].MPVSLocation.X, TheHeadPV.MPVSLocation.Y, TempList[ii].MPVSLocation.Z));
                                            XYZ loc = new XYZ(TheHeadPV.MPVSLocation.X - ColDistance, LineList[LineList.Count - 1].Y, LineList[LineList.Count - 1].Z);
                                            LineList.Add(loc);
                                    }
                                    }

                                }






                                // Links are followed only while the path's X is more than
                                // CenterDistance from the end point's X, whether or not the
                                // approach leg was added.
                                if (Math.Abs(LineList[LineList.Count - 1].X - MPVSLocation.X) > CenterDistance)
                                {
                                    XYZ lastLocation = LineList[LineList.Count - 1];

                                    for (int k1 = 0; k1 < LinkList.Count; k1++)
                                    {
                                        XYZ loc1 = LinkList[k1].MPVSLocation;
                                        if (lastLocation.X < loc1.X)
                                        {
                                            LineList.Add(new XYZ(lastLocation.X, loc1.Y, lastLocation.Z));
                                            // The step across onto the link is added only when the
                                            // X gap is under 100. The next segment starts from the
                                            // last point added.
                                            if (Math.Abs(lastLocation.X - loc1.X) < 100)
                                            {
                                                LineList.Add(new XYZ(loc1.X, loc1.Y, lastLocation.Z));
                                            }
                                            lastLocation = LineList[LineList.Count - 1];
                                            


                                        }
                                       
                                        // Link to the left: a vertical step to the link's Y, then
                                        // a horizontal step onto the link with no gap or head
                                        // test, and the path continues from the link point at the
                                        // starting Z.
                                        if (lastLocation.X > loc1.X)
                                        {
                                            LineList.Add(new XYZ(lastLocation.X, loc1.Y, lastLocation.Z));
                                        
                                                LineList.Add(new XYZ(loc1.X, loc1.Y, lastLocation.Z));
                                            
                                                lastLocation = new XYZ(loc1.X, loc1.Y, lastLocation.Z);
                                        }
                                        // Stops as soon as the last point is within CenterDistance
                                        // of the end point's X; any remaining links are not used.
                                        if(Math.Abs(LineList[LineList.Count-1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                        
                                        
                                    }
                                }

                                // LineList always holds at least the starting box, so the last
                                // index is valid even with no links and no approach leg.
                                XYZ locationTry = LineList[LineList.Count - 1];



                                // The closing dogleg bends as in the single-box case.
                                if (Math.Abs(locationTry.X - MPVSLocation.X) > Math.Abs(locationTry.Y - MPVSLocation.Y))
                                {
                                    XYZ loc = new XYZ(locationTry.X, MPVSLocation.Y, locationTry.Z);
                                    LineList.Add(loc);
                                    LineList.Add(MPVSLocation);
                                }
                                else
                                {
                                    XYZ loc = new XYZ(MPVSLocation.X, locationTry.Y, locationTry.Z);
                                    LineList.Add(loc);
                                    LineList.Add(MPVSLocation);
                                }

                                // The id comes from this box's own code, so boxes in one row whose
                                // codes share the four-character prefix produce cables with the
                                // same id; CreateRfaLine is called once for each box.
                                string Cable_id = "Cable_" + TempList[ii].MPVSCode.Substring(0, 4);
                                List<XYZ> LineList_new = CaculateDepth(Revit_Doc, LineList, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, Cable_id, LineList, LineList_new);
                            }
                        }
                    }
                }
            }
        }




    }
}

/*
 * Routes one cable polyline per combiner in RightUpList to a single destination point,
 * MPVSLocation. A first pass numbers rows by Y proximity in list order and flags one head per row,
 * the member with the smallest X. A second pass walks the rows. For each combiner it gathers a
 * chain of head combiners in later rows from RightUpList, falling back to RightDownList. It then
 * builds an orthogonal path of XYZ points through that chain to the destination, shifting by
 * ColDistance where LineAndLineInsertResult reports the vertical drop against pvModules. Row
 * numbers and head flags are written onto the shared MPVSClass objects and read back by the second
 * pass, and every path goes through CaculateDepth and then CreateRfaLine.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace PridaLor
{
    internal partial class ModuleAutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// Does nothing when pvModules is empty. MPVSLocation is the one endpoint every cable runs
        /// to. RowDistance and NextHorDistance decide which heads join a chain. CenterDistance
        /// decides when a path counts as close to the destination. ColDistance is the X offset used
        /// to step beside panels or heads.
        /// </summary>
        private void DealRightUpListArray(Autodesk.Revit.DB.Document Revit_Doc,double RowDistance, double ColDistance, XYZ MPVSLocation, 
            double CenterDistance, string invertername, List<DirectShape> pvModules, double NextHorDistance)
        {
            if (pvModules.Count > 0)
            {
                // Row numbering follows the order of RightUpList. The first entry always starts
                // row 1.
                double lastY = 0;
                // rownum ends as the row count, and rows are numbered 1 to rownum, the range both
                // per-row loops below iterate.
                int rownum = 0;
                foreach (var pvc in RightUpList)
                {
                    // lastY is updated for every entry, so each Y is compared with the previous
                    // entry, not with the row's first one. With RowMinestDistance 4 (threshold 2),
                    // Ys 0, 1.5, 3, 10 give rows 1, 1, 1, 2, because each step of 1.5 stays under
                    // 2. The list is not sorted here, so a return to an earlier Y opens a new row
                    // number.
                    if (rownum == 0 || Math.Abs(pvc.MPVSLocation.Y - lastY) > RowMinestDistance / 2.0)
                    {
                        lastY = pvc.MPVSLocation.Y;
                        rownum++;
                        pvc.MPVSRowNumber = rownum;
                    }
                    else
                    {
                        pvc.MPVSRowNumber = rownum;
                        lastY = pvc.MPVSLocation.Y;
                    }
                }
                // Flags one head per row. This loop only sets flags to true and never clears them,
                // so any flag already true on another member stays true.
                for (int i=1;i<rownum+1;i++)
                {
                    List<MPVSClass> temlist = new List<MPVSClass>();
                    foreach (var pvc in RightUpList)
                    {
                        if(pvc.MPVSRowNumber==i)
                        {
                            temlist.Add(pvc);
                        }
                    }
                    if(temlist.Count==1)
                    {
                        temlist[0].IsTheHeadPvCombiner = true;
                    }
                    if(temlist.Count>1)
                    {
                        double disx = 9999999999;
                        MPVSClass templMPVSClass = null;
                        foreach(var temmpvs in temlist)
                        {
                            // The comparison is strict, so on equal X the earlier entry keeps the
                            // head role. Row X values 12, 5, 8 make the entry at X 5 the head.
                            if(temmpvs.MPVSLocation.X<disx)
                            {
                                disx = temmpvs.MPVSLocation.X;
                                templMPVSClass = temmpvs;
                            }
                        }
                        templMPVSClass.IsTheHeadPvCombiner = true;
                    }
                }
                // Builds and creates the cables row by row. It reads head flags of later rows, so
                // it has to run after the marking loop has covered every row.
                for (int i = 1; i < rownum+1; i++)
                {
                    List<MPVSClass> temlist = new List<MPVSClass>();
                    foreach (var pvc in RightUpList)
                    {
                        if (pvc.MPVSRowNumber == i)
                        {
                            temlist.Add(pvc);
                        }
                    }
                    // The only member of a one-member row was flagged as head above, so the next
                    // test always holds.
                    if(temlist.Count==1)
                    {
                        if(temlist[0].IsTheHeadPvCombiner==true)
                        {
                            List<MPVSClass> temmatelist = new List<MPVSClass>();
                            double lastrowy = temlist[0].MPVSLocation.Y;
                            double lastx = temlist[0].MPVSLocation.X;
                            // Collects, in RightUpList order, the heads of later rows that this
                            // cable passes. Each accepted head becomes the new reference for the
                            // next one. The Y test is signed, so any head below lastrowy passes
                            // it, and only X must stay within NextHorDistance. With RowDistance 6
                            // and lastrowy 10: Y 14 passes (4), Y 30 fails (20), Y -50 passes
                            // (-60).
                            foreach (var oneone in RightUpList)
                            {
                                if(oneone.MPVSRowNumber>i&&oneone.IsTheHeadPvCombiner)
                                {
                                    if((oneone.MPVSLocation.Y-lastrowy)<RowDistance&& Math.Abs(oneone.MPVSLocation.X-lastx)< NextHorDistance)
                                    {
                                        temmatelist.Add(oneone);
                                        lastrowy = oneone.MPVSLocation.Y;
                                        lastx = oneone.MPVSLocation.X;
                                        if(oneone.IsTheHeadPvCombiner==false)
                                        {
                                            foreach(var pvc in RightUpList)
                                            {
                                                if(pvc.MPVSRowNumber==oneone.MPVSRowNumber&&pvc.IsTheHeadPvCombiner)
                                                {
                                                    temmatelist.Add(pvc);
                                                    lastrowy = pvc.MPVSLocation.Y;
                                                    lastx = pvc.MPVSLocation.X;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // RightDownList is searched only when RightUpList gave nothing and
                            // this row lies more than RowDistance from the destination in Y. Here
                            // the Y test uses the absolute difference. RightDownList entries are
                            // matched against i using the row numbers and head flags already
                            // stored on them.
                            if(temmatelist.Count==0)
                            {
                                if((Math.Abs(temlist[0].MPVSLocation.Y-MPVSLocation.Y)>RowDistance))
                                {
                                    foreach (var oneone in RightDownList)
                                    {
                                        if (oneone.MPVSRowNumber > i && oneone.IsTheHeadPvCombiner)
                                        {
                                            if ((Math.Abs(oneone.MPVSLocation.Y - lastrowy) < RowDistance) && Math.Abs(oneone.MPVSLocation.X - lastx) < NextHorDistance)
                                            {
                                                temmatelist.Add(oneone);
                                                lastrowy = oneone.MPVSLocation.Y;
                                                lastx = oneone.MPVSLocation.X;
                                            }
                                        }
                                    }
                                }
                            }
                            // templist is the cable's plan path and starts at the head's own
                            // location. Intermediate points keep the Z of the point they step
                            // from, and the final point is MPVSLocation itself.
                            List<XYZ> templist = new List<XYZ>();
                            templist.Add(temlist[0].MPVSLocation);
                            // The chain is followed only when the start is more than
                            // CenterDistance from the destination on both axes; otherwise the path
                            // goes straight to the final leg.
                            if((Math.Abs(templist[templist.Count-1].X - MPVSLocation.X)>CenterDistance)&&(Math.Abs(templist[templist.Count - 1].Y - MPVSLocation.Y) > CenterDistance))
                            {
                                for(int tema=0;tema<temmatelist.Count;tema++)
                                {
                                    XYZ myCurrentPoint = templist[templist.Count - 1];
                                    XYZ targetpoint = temmatelist[tema].MPVSLocation;
                                    // For a target to the right, the path moves in Y to the
                                    // target's level, then in X onto the target. myCurrentPoint is
                                    // refreshed so its X now equals the target's, which keeps the
                                    // left-hand branch below from also running.
                                    if(myCurrentPoint.X<targetpoint.X)
                                    {
                                        templist.Add(new XYZ(myCurrentPoint.X, targetpoint.Y, myCurrentPoint.Z));
                                        templist.Add(new XYZ(targetpoint.X, targetpoint.Y, myCurrentPoint.Z));
                                        myCurrentPoint = templist[templist.Count - 1];
                                    }
                                    // For a target to the left, the code looks for a head in row
                                    // i-1 whose X lies strictly between the target and the current
                                    // point. The last such entry in list order wins. XYZ.Zero
                                    // means none was found and is detected through midpoint.X !=
                                    // 0. For row 1 there is no row 0, so no midpoint is found.
                                    if(myCurrentPoint.X>targetpoint.X)
                                    {
                                        XYZ midpoint = XYZ.Zero;
                                        foreach(var rowup in RightUpList)
                                        {
                                            if(rowup.MPVSRowNumber==(temlist[0].MPVSRowNumber-1)&&rowup.IsTheHeadPvCombiner)
                                            {
                                                if(rowup.MPVSLocation.X>targetpoint.X&&rowup.MPVSLocation.X<myCurrentPoint.X)
                                                {
                                                    midpoint = rowup.MPVSLocation;
                                                }
                                            }
                                        }
                                        // Example: current (30, 10), target (10, 14),
                                        // CenterDistance 4, and a row i-1 head at X 20. X 20 lies
                                        // between 10 and 30 and is 10 from the target, which is
                                        // over 2, so the path goes to (20, 10) and then (20, 14).
                                        // Without such a head it drops straight to (30, 14).
                                        if(midpoint.X!=0&&Math.Abs(midpoint.X- targetpoint.X)>CenterDistance/2)
                                        {
                                            templist.Add(new XYZ(midpoint.X, myCurrentPoint.Y, myCurrentPoint.Z));
                                            templist.Add(new XYZ(midpoint.X, targetpoint.Y, myCurrentPoint.Z));
                                        }
                                        else
                                        {
                                            templist.Add(new XYZ(myCurrentPoint.X, targetpoint.Y, myCurrentPoint.Z));
                                        }
                                        // The path then steps onto the target only if the X jump
                                        // is under NextHorDistance and the target is away from the
                                        // destination on both axes. In the example,
                                        // NextHorDistance 25 allows the jump of 20 and adds (10,
                                        // 14).
                                        if((Math.Abs(myCurrentPoint.X-targetpoint.X)<NextHorDistance)&&temmatelist[tema].IsTheHeadPvCombiner)
                                        {
                                            if ((Math.Abs(targetpoint.X - MPVSLocation.X) > CenterDistance)&&(Math.Abs(targetpoint.Y-MPVSLocation.Y)>CenterDistance) )
                                            {
                                                templist.Add(new XYZ(targetpoint.X, targetpoint.Y, myCurrentPoint.Z));
                                            }
                                        }
                                        myCurrentPoint = templist[templist.Count-1];
                                    }
                                    // Once the path's last X is within CenterDistance of the
                                    // destination's X, the remaining chain entries are left
                                    // unused.
                                    if (Math.Abs(templist[templist.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {
                                        break;
                                    }
                                }
                            }
                            // The final leg to the destination starts from the last point of the
                            // path built so far.
                            XYZ targetpointx = templist[templist.Count-1];
                            if(temmatelist.Count==0)
                            {
                                // With no chain, the smaller gap is closed first. If the X gap is
                                // smaller, the path moves in X to the destination's X and then
                                // drops in Y. The Y gap is then strictly larger than a
                                // non-negative X gap, so the test segment has nonzero length.
                                if(Math.Abs(targetpointx.X-MPVSLocation.X)<Math.Abs(targetpointx.Y-MPVSLocation.Y))
                                {
                                    XYZ newpoint = new XYZ(MPVSLocation.X, targetpointx.Y, targetpointx.Z);
                                    Line template = Line.CreateBound(newpoint, new XYZ(newpoint.X, MPVSLocation.Y, newpoint.Z));
                                    // Example: last point (20, 50), destination (10, 0). The X gap
                                    // 10 is under the Y gap 50, so the test line is (10, 50) to
                                    // (10, 0). If LineAndLineInsertResult returns false, the path
                                    // adds (10, 50) and (10, 0). Otherwise it adds
                                    // (10-ColDistance, 50), (10-ColDistance, 0) and then (10, 0).
                                    bool haveBePVModule = LineAndLineInsertResult(template, pvModules);
                                    if(!haveBePVModule)
                                    {
                                        templist.Add(newpoint);
                                        templist.Add(MPVSLocation);
                                    }
                                    else
                                    {
                                        templist.Add(newpoint - new XYZ(ColDistance, 0, 0));
                                        templist.Add(MPVSLocation - new XYZ(ColDistance, 0, 0));
                                        templist.Add(MPVSLocation);
                                    }
                                    
                                }
                                else
                                {
                                    // Otherwise the path moves in Y to the destination's level
                                    // first, then in X, with no panel check.
                                    XYZ newpointy = new XYZ(targetpointx.X, MPVSLocation.Y, targetpointx.Z);
                                    templist.Add(newpointy);
                                    templist.Add(MPVSLocation);
                                }
                            }
                            else
                            {
                                // With a chain, the last leg is always Y first and then X, without
                                // the panel check.
                                XYZ newpointy = new XYZ(targetpointx.X, MPVSLocation.Y, targetpointx.Z);
                                templist.Add(newpointy);
                                templist.Add(MPVSLocation);
                            }
                            // The name comes from the head's code. CaculateDepth derives a second
                            // point list from this path using the shared CableDepth and
                            // MinestDistance, and CreateRfaLine receives both lists.
                            string templetname = "Cable_"+ temlist[0].MPVSCode.Substring(0,4);
                            List<XYZ> templistb = CaculateDepth(Revit_Doc, templist, CableDepth, MinestDistance);
                            CreateRfaLine(Revit_Doc, templetname, templist, templistb);
                        }
                    }
                    // In rows with several members, every member gets its own cable. Heads route
                    // through their chain; other members first join beside a head in their row.
                    if(temlist.Count>1)
                    {
                        for(int tem=0;tem<temlist.Count;tem++)
                        {
                            if(temlist[tem].IsTheHeadPvCombiner)
                            {
                                List<MPVSClass> temmatelist = new List<MPVSClass>();
                                // The chain search matches the single-member case. Two
                                // differences: the fallback's distance check uses the row's first
                                // member in list order, not necessarily this head, and the
                                // RightDownList Y test is signed here.
                                double lastrowy = temlist[tem].MPVSLocation.Y;
                                double lastx = temlist[tem].MPVSLocation.X;
                                foreach (var oneone in RightUpList)
                                {
                                    if (oneone.MPVSRowNumber > i && oneone.IsTheHeadPvCombiner)
                                    {
                                        if ((oneone.MPVSLocation.Y - lastrowy) < RowDistance && Math.Abs(oneone.MPVSLocation.X - lastx) < NextHorDistance)
                                        {
                                            temmatelist.Add(oneone);
                                            lastrowy = oneone.MPVSLocation.Y;
                                            lastx = oneone.MPVSLocation.X;
                                        }
                                    }
                                }
                                if (temmatelist.Count == 0)
                                {
                                    if ((Math.Abs(temlist[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance))
                                    {
                                        foreach (var oneone in RightDownList)
                                        {
                                            if (oneone.MPVSRowNumber > i && oneone.IsTheHeadPvCombiner)
                                            {
                                                if ((oneone.MPVSLocation.Y - lastrowy) < RowDistance && Math.Abs(oneone.MPVSLocation.X - lastx) < NextHorDistance)
                                                {
                                                    temmatelist.Add(oneone);
                                                    lastrowy = oneone.MPVSLocation.Y;
                                                    lastx = oneone.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                                List<XYZ> templist = new List<XYZ>();
                                templist.Add(temlist[tem].MPVSLocation);
                                // The chain walk only handles targets left of the current point.
                                // Each adds a Y move to the target's level, then an X move to
                                // ColDistance left of the target, so the path runs beside the
                                // chained head instead of onto it. Targets at equal or greater X
                                // are skipped, and this walk has no early stop near the
                                // destination.
                                if ((Math.Abs(templist[templist.Count - 1].X - MPVSLocation.X) > CenterDistance) && (Math.Abs(templist[templist.Count - 1].Y - MPVSLocation.Y) > CenterDistance))
                                {
                                    for (int tema = 0; tema < temmatelist.Count; tema++)
                                    {
                                        XYZ myCurrentPoint = templist[templist.Count - 1];
                                        XYZ targetpoint = temmatelist[tema].MPVSLocation;
                                        if (myCurrentPoint.X > targetpoint.X)
                                        {
                                            Line template = Line.CreateBound(new XYZ(myCurrentPoint.X, targetpoint.Y, myCurrentPoint.Z), new XYZ(targetpoint.X, targetpoint.Y, myCurrentPoint.Z));
                                            templist.Add(new XYZ(myCurrentPoint.X, targetpoint.Y, myCurrentPoint.Z));
                                            templist.Add(new XYZ(targetpoint.X - ColDistance, targetpoint.Y, myCurrentPoint.Z));
                                        }
                                    }
                                }
                                // The final leg uses the same rule and panel check as the no-chain
                                // single-member case, whether or not a chain was found.
                                XYZ targetpointx = templist[templist.Count - 1];
                                if (Math.Abs(targetpointx.X - MPVSLocation.X) < Math.Abs(targetpointx.Y - MPVSLocation.Y))
                                {
                                    XYZ newpoint = new XYZ(MPVSLocation.X, targetpointx.Y, targetpointx.Z);
                                    Line template = Line.CreateBound(newpoint, new XYZ(newpoint.X, MPVSLocation.Y, newpoint.Z));
                                    bool haveBePVModule = LineAndLineInsertResult(template, pvModules);
                                    if (!haveBePVModule)
                                    {
                                        templist.Add(newpoint);
                                        templist.Add(MPVSLocation);
                                    }
                                    else
                                    {
                                        templist.Add(newpoint - new XYZ(ColDistance, 0, 0));
                                        templist.Add(MPVSLocation - new XYZ(ColDistance, 0, 0));
                                        templist.Add(MPVSLocation);
                                    }

                                }
                                else
                                {
                                    XYZ newpointy = new XYZ(targetpointx.X, MPVSLocation.Y, targetpointx.Z);
                                    templist.Add(newpointy);
                                    templist.Add(MPVSLocation);
                                }
                                // This uses the first four characters, so MPVSCode must have at
                                // least four characters here.
                                string templetname = "Cable_" + temlist[tem].MPVSCode.Substring(0, 4);
                                List<XYZ> templistb = CaculateDepth(Revit_Doc, templist, CableDepth, MinestDistance);
                                
                                CreateRfaLine(Revit_Doc, templetname, templist, templistb);
                            }
                            // For a non-head member, the reference is the first head in the same
                            // row, in temlist order, whose X is within NextHorDistance. Without
                            // one, the member itself is the reference, so the new MPVSClass above
                            // is always replaced before use.
                            if(temlist[tem].IsTheHeadPvCombiner==false)
                            {
                                MPVSClass mytemmpvs = new MPVSClass();
                                bool isobservetem = false;
                                foreach (var onetem in temlist)
                                {
                                    if(onetem.IsTheHeadPvCombiner&&Math.Abs(onetem.MPVSLocation.X-temlist[tem].MPVSLocation.X)<NextHorDistance)
                                    {
                                        mytemmpvs = onetem;
                                        isobservetem = true;
                                        break;
                                    }
                                }
                                if(isobservetem==false)
                                {
                                    mytemmpvs = temlist[tem];
                                }

                                // The chain search starts from the reference head's position, so
                                // members that share a head follow the same chain as that head.
                                List<MPVSClass> temmatelist = new List<MPVSClass>();
                                double lastrowy = mytemmpvs.MPVSLocation.Y;
                                double lastx = mytemmpvs.MPVSLocation.X;
                                foreach (var oneone in RightUpList)
                                {
                                    if (oneone.MPVSRowNumber > i && oneone.IsTheHeadPvCombiner)
                                    {
                                        if ((oneone.MPVSLocation.Y - lastrowy) < RowDistance && Math.Abs(oneone.MPVSLocation.X - lastx) < NextHorDistance)
                                        {
                                            temmatelist.Add(oneone);
                                            lastrowy = oneone.MPVSLocation.Y;
                                            lastx = oneone.MPVSLocation.X;
                                        }
                                    }
                                }
                                if (temmatelist.Count == 0)
                                {
                                    if ((Math.Abs(temlist[0].MPVSLocation.Y - MPVSLocation.Y) > RowDistance))
                                    {
                                        foreach (var oneone in RightDownList)
                                        {
                                            if (oneone.MPVSRowNumber > i && oneone.IsTheHeadPvCombiner)
                                            {
                                                if ((oneone.MPVSLocation.Y - lastrowy) < RowDistance && Math.Abs(oneone.MPVSLocation.X - lastx) < NextHorDistance)
                                                {
                                                    temmatelist.Add(oneone);
                                                    lastrowy = oneone.MPVSLocation.Y;
                                                    lastx = oneone.MPVSLocation.X;
                                                }
                                            }
                                        }
                                    }
                                }
                                List<XYZ> templist = new List<XYZ>();
                                templist.Add(temlist[tem].MPVSLocation);
                                // The path joins the reference head first. If the head is higher
                                // in Y, one point ColDistance left of the head is added directly,
                                // which can give a diagonal segment. Otherwise the path moves in Y
                                // at the member's own X to the head's level, then in X to
                                // ColDistance left of the head.
                                if(isobservetem==true)
                                {
                                    if(mytemmpvs.MPVSLocation.Y>temlist[tem].MPVSLocation.Y)
                                    {
                                        templist.Add(mytemmpvs.MPVSLocation - new XYZ(ColDistance, 0, 0));
                                    }
                                    else
                                    {
                                        templist.Add(new XYZ(temlist[tem].MPVSLocation.X, mytemmpvs.MPVSLocation.Y, temlist[tem].MPVSLocation.Z));
                                        XYZ newPoint = new XYZ(mytemmpvs.MPVSLocation.X - ColDistance, templist[templist.Count - 1].Y, templist[templist.Count - 1].Z);
                                        templist.Add(newPoint);
                                    }
                                }
                                // The walk runs only when the reference head's X and the path's
                                // current Y are both more than CenterDistance from the
                                // destination. A target is added only when it lies left of both
                                // the current point and the reference head, with the same
                                // ColDistance offset and an early stop near the destination's X.
                                if (Math.Abs(mytemmpvs.MPVSLocation.X-MPVSLocation.X) > CenterDistance && Math.Abs(templist[templist.Count - 1].Y - MPVSLocation.Y) > CenterDistance)
                                {
                                    for (int tema = 0; tema < temmatelist.Count; tema++)
                                    {
                                        XYZ myCurrentPoint = templist[templist.Count - 1];
                                        XYZ targetpoint = temmatelist[tema].MPVSLocation;
                                        if (myCurrentPoint.X > targetpoint.X)
                                        {
                                            Line template = Line.CreateBound(new XYZ(myCurrentPoint.X, targetpoint.Y, myCurrentPoint.Z), new XYZ(targetpoint.X, targetpoint.Y, myCurrentPoint.Z));
                                            if(mytemmpvs.MPVSLocation.X>targetpoint.X)
                                            {
                                                templist.Add(new XYZ(myCurrentPoint.X, targetpoint.Y, myCurrentPoint.Z));
                                                templist.Add(new XYZ(targetpoint.X - ColDistance, targetpoint.Y, myCurrentPoint.Z));
                                            }
                                        }
                                        if (Math.Abs(templist[templist.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // The final leg uses the same shorter-gap-first rule and panel
                                // check as for heads.
                                XYZ targetpointx = templist[templist.Count - 1];
                                if(Math.Abs(targetpointx.X-MPVSLocation.X)<Math.Abs(targetpointx.Y-MPVSLocation.Y))
                                {
                                    XYZ newpoint = new XYZ(MPVSLocation.X, targetpointx.Y, targetpointx.Z);
                                    Line template = Line.CreateBound(newpoint, new XYZ(newpoint.X, MPVSLocation.Y, newpoint.Z));
                                    bool haveBePVModule = LineAndLineInsertResult(template, pvModules);
                                    if (!haveBePVModule)
                                    {
                                        templist.Add(newpoint);
                                        templist.Add(MPVSLocation);
                                    }
                                    else
                                    {
                                        // When the vertical drop would cross panels, it is shifted
                                        // left by ColDistance, as for a head.
                                        templist.Add(newpoint - new XYZ(ColDistance, 0, 0));
                                        templist.Add(MPVSLocation - new XYZ(ColDistance, 0, 0));
                                        templist.Add(MPVSLocation);
                                    }
                                }
                                else
                                {
                                    XYZ newpoint = new XYZ(targetpointx.X, MPVSLocation.Y, targetpointx.Z);
                                    templist.Add(newpoint);
                                    templist.Add(MPVSLocation);

                                }
                                // The name uses this member's own code rather than the head's, so
                                // members that share a head still each produce their own cable.
                                string templetname = "Cable_" + temlist[tem].MPVSCode.Substring(0, 4);
                                List<XYZ> templistb = CaculateDepth(Revit_Doc, templist, CableDepth, MinestDistance);
                                CreateRfaLine(Revit_Doc, templetname, templist, templistb);
                            }
                        }
                    }
                }
            }

        }

    }
}

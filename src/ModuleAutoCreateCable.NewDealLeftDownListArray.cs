 /*
  * Builds one cable route for each box in LeftDownList, ending at the point MPVSLocation, and
  * passes each route to CreateRfaLine. The boxes are first split into rows by walking the list and
  * watching their Y values, and the box with the largest X in each row is flagged as that row's
  * head. For each box, a chain of heads in later rows is gathered and trimmed of repeated codes.
  * The chain is then walked to build a polyline of mostly axis-aligned steps, which stops once its
  * X comes within CenterDistance of the target's X. A closing leg reaches the target, and
  * CaculateDepth's result goes with the points into CreateRfaLine. Rows with one box and rows with
  * several run near-copies of the same routing code that differ in small branches. The row numbers
  * and head flags are written onto the shared LeftDownList objects and remain after the call.
  */
 using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PridaLor
{
    /// <summary>
    /// 主机接口，用来启动该插件
    /// </summary>
    partial class ModuleAutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// RowDistance and NextHorDistance limit how far, in Y and X, a box in a later row may lie
        /// from the chain's current position. CenterDistance is the tolerance for every "aligned
        /// with the target" test. MPVSLocation is the end point of every cable. The method also
        /// reads the fields LeftDownList, RowMinestDistance, CableDepth and MinestDistance. Row
        /// numbers must be assigned before heads are flagged, and both must be done before routing,
        /// because the routing reads MPVSRowNumber and IsTheHeadPvCombiner.
        /// </summary>
        private void NewDealLeftDownListArray(Autodesk.Revit.DB.Document Revit_Doc, double RowDistance,
        double ColDistance, XYZ MPVSLocation, double CenterDistance, string invertername, List<DirectShape> pvModules, double NextHorDistance)
        {
            //处理objlist，将LeftDownList 按行列排设置排序
            double PVNextRowStart = 0;
            // PVRowNumber ends as the highest row number, and both later passes loop over rows 1
            // to PVRowNumber. With an empty LeftDownList it stays 0, so neither pass runs and no
            // cable is made.
            int PVRowNumber = 0;
            // Rows follow the list's existing order, because nothing here sorts it. A box whose Y
            // returns to an earlier row after another row has started gets a new row number. Each
            // box is compared with the previous box, not with the row's first box, so a slow drift
            // stays in one row. With RowMinestDistance 10 and Y values 0, 3, 6, 20, the gaps 3 and
            // 3 are under 5, so the first three boxes share row 1. The gap of 14 then opens row 2.
            foreach (MPVSClass mm in LeftDownList)
            {
                // The first box opens row 1, and a new row starts when Y moves by more than half
                // of RowMinestDistance from the previous box.
                if (PVRowNumber == 0 || Math.Abs(mm.MPVSLocation.Y - PVNextRowStart) > RowMinestDistance / 2.0)
                {
                    PVNextRowStart = mm.MPVSLocation.Y;
                    PVRowNumber++;
                    mm.MPVSRowNumber = PVRowNumber;
                }
                else
                {
                    mm.MPVSRowNumber = PVRowNumber;
                    // The reference Y is moved to the current box in this branch too, which is
                    // what makes the comparison chain from box to box.
                    PVNextRowStart = mm.MPVSLocation.Y;
                }
            }
            // Second pass: gathers each row's boxes by their new number and flags one head per
            // row. This method only ever sets the flag to true, so a flag already true on an
            // object stays true.
            for (int rowN = 1; rowN < PVRowNumber + 1; rowN++)
            {
                List<MPVSClass> rowList = new List<MPVSClass>();
                foreach (MPVSClass rowM in LeftDownList)
                {
                    if (rowM.MPVSRowNumber == rowN)
                    {
                        rowList.Add(rowM);
                    }
                }
                if (rowList.Count == 1)
                {
                    rowList[0].IsTheHeadPvCombiner = true;
                }
                if (rowList.Count > 1)
                {
                    // The start value is 100 below the first box's X, so the first box passes the
                    // strict test at once and mbefo is set before it is used. The strict
                    // comparison keeps the earliest box among ties. For example, X values 5, 12,
                    // 12 pick the second box.
                    double xbefo = rowList[0].MPVSLocation.X - 100;
                    MPVSClass mbefo = null;
                    foreach (MPVSClass tm in rowList)
                    {
                        if (tm.MPVSLocation.X > xbefo)
                        {
                            xbefo = tm.MPVSLocation.X;
                            mbefo = tm;
                        }
                    }
                    mbefo.IsTheHeadPvCombiner = true; ;
                }
            }
            //1、判断是否有同一排上有两个以上的PVCombine；
            //2、添加缺少的PVCombine;
            for (int rowN = 1; rowN < PVRowNumber + 1; rowN++)
            {
                List<MPVSClass> rowList = new List<MPVSClass>();
                foreach (MPVSClass rowM in LeftDownList)
                {
                    if (rowM.MPVSRowNumber == rowN)
                    {
                        rowList.Add(rowM);
                    }
                }
                if (rowList.Count == 1) //每行只有一个head
                {
                    if (rowList[0].IsTheHeadPvCombiner)
                    {
                        // headList collects the heads of later rows reached by a chain that starts
                        // at this box. bedX and bedY hold the chain's current position. A box in a
                        // higher row joins when it lies within RowDistance in Y and
                        // NextHorDistance in X of that position, and the position then moves to it
                        // or to its row's head. LeftDownList is scanned once in list order, so
                        // each box is compared only with the position as it stood when the scan
                        // reached it.
                        List<MPVSClass> headList = new List<MPVSClass>();
                        double bedY = rowList[0].MPVSLocation.Y;
                        double bedX = rowList[0].MPVSLocation.X;
                        foreach (MPVSClass n in LeftDownList)
                        {
                            if (n.MPVSRowNumber > rowN)
                            {
                                if (Math.Abs(n.MPVSLocation.Y - bedY) < RowDistance && Math.Abs(n.MPVSLocation.X - bedX) < NextHorDistance)
                                {
                                    //第一种情况，如果是Head,Ｘ向对齐
                                    bedY = n.MPVSLocation.Y;
                                    bedX = n.MPVSLocation.X;
                                    // For a box that is not a head, the chain jumps to the first
                                    // head of its row, in list order, and adds that head. Several
                                    // boxes of the same row can each add the same head, which is
                                    // why repeated codes are trimmed further down.
                                    if (!n.IsTheHeadPvCombiner)
                                    {
                                        foreach (MPVSClass m in LeftDownList)
                                        {
                                            if (m.MPVSRowNumber == n.MPVSRowNumber && m.IsTheHeadPvCombiner)
                                            {
                                                headList.Add(m);
                                                bedY = m.MPVSLocation.Y;
                                                bedX = m.MPVSLocation.X;
                                                break;
                                            }

                                        }
                                    }
                                    if (n.IsTheHeadPvCombiner)
                                    {
                                        headList.Add(n);
                                    }

                                }
                            }
                        }
                        //第一种情况，如果是Head,Ｘ向对齐
                        List<XYZ> CableXYZ = new List<XYZ>();
                        // The cable starts at the box itself. rownumburbefore begins one below the
                        // box's row, and only heads in rows above it can become the next stop.
                        CableXYZ.Add(rowList[0].MPVSLocation);
                        int rownumburbefore = rowList[0].MPVSRowNumber - 1;
                        /////2015-09-01 去除head中，相同的列号
                        if (headList.Count > 2)
                        {
                            string prex = "";//上一台的编号
                            for (int debn = 0; debn < headList.Count; debn++)
                            {
                                string nex = headList[debn].MPVSCode; //这次的编号 
                                if (nex != prex)
                                {
                                    prex = nex;
                                }
                                else
                                {
                                    headList.RemoveAt(debn);//删除当前的
                                }
                            }
                            // This end check drops a trailing repeat that the loop passed over, as
                            // in the example above.
                            if (headList[headList.Count - 1].MPVSCode == headList[headList.Count - 2].MPVSCode)
                            {
                                headList.RemoveAt(headList.Count - 1);
                            }
                        }
                        // When the box already lies within CenterDistance of the target's X, no
                        // head stops are made and the cable goes straight to the closing leg. kk
                        // tracks the cable's current end.
                        if (Math.Abs(CableXYZ[CableXYZ.Count - 1].X - MPVSLocation.X) > CenterDistance)//---左侧电缆还没有出去
                        {
                            XYZ kk = CableXYZ[CableXYZ.Count - 1];//
                            for (int k = 0; k < headList.Count; k++)
                            {
                                // Head points are flattened to the cable's Z, so the distance test
                                // and the corner points stay on one level. A head less than 1 unit
                                // from the current end is skipped.
                                XYZ kkss = new XYZ(headList[k].MPVSLocation.X, headList[k].MPVSLocation.Y, kk.Z);
                                if (kkss.DistanceTo(kk) > 1)
                                {
                                    #region 往header方向走(左上方))
                                    // Both direction blocks compare kk with the same head. The
                                    // first block moves kk, so the second block can also run for
                                    // that head in the same iteration.
                                    if (kk.X < kkss.X)
                                    {
                                        XYZ nextxyz = XYZ.Zero;
                                        double nearestDistance = 9999999;
                                        MPVSClass Nextm = null;
                                        // A head qualifies if its row is above rownumburbefore, it
                                        // is flagged, and its row differs from the row of the last
                                        // headList entry. The threshold is raised each time a
                                        // closer head is found, and it stays raised for later
                                        // heads of the outer loop. Example with threshold 2: a
                                        // row-3 head at distance 8 is taken first and the
                                        // threshold becomes 3, then a row-4 head at distance 5
                                        // replaces it. If the row-4 head comes first, the
                                        // threshold becomes 4 and the row-3 head no longer
                                        // qualifies.
                                        foreach (MPVSClass m in headList)//判断最近的比他排数大的
                                        {
                                            if (m.MPVSRowNumber > rownumburbefore && m.IsTheHeadPvCombiner&&m.MPVSRowNumber != headList[headList.Count - 1].MPVSRowNumber)//第二排有两个开始
                                            {
                                                double distance = m.MPVSLocation.DistanceTo(kk);
                                                if (distance < nearestDistance)
                                                {
                                                    rownumburbefore = m.MPVSRowNumber;
                                                    nearestDistance = distance;
                                                    Nextm = m;
                                                    nextxyz = m.MPVSLocation;
                                                }

                                            }
                                        }
                                        // nextxyz starts as XYZ.Zero, so an X of 0 doubles as "no
                                        // candidate found". The two blocks that follow test X != 0
                                        // and X == 0.
                                        if (nextxyz.X != 0)
                                        {

                                            // The candidate is used only if it lies to the right
                                            // of kk or within CenterDistance of kk's X. Otherwise
                                            // nothing is added and kk stays where it was.
                                            if (nextxyz.X > kk.X || Math.Abs(nextxyz.X - kk.X) < CenterDistance)
                                            {
                                                // When the X gap is smaller than the Y gap, the
                                                // cable steps along X first and then along Y to the
                                                // candidate; otherwise it steps along Y first, then
                                                // X. In either case, if the candidate's Y is within
                                                // CenterDistance of the target's Y, only one
                                                // vertical step to the target's Y is added. Example:
                                                // kk (0,0), candidate (2,10), target Y 50,
                                                // CenterDistance 1. The X gap 2 is smaller than the
                                                // Y gap 10, so (2,0) and then (2,10) are added.
                                                if (Math.Abs(kk.X - nextxyz.X) < Math.Abs(kk.Y - nextxyz.Y))
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(nextxyz.X, kk.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, nextxyz.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }

                                                }
                                            }
                                        }
                                        // This fallback routes toward the current head kkss when
                                        // no candidate was found. It chooses the turn by comparing
                                        // the head's X and Y gaps to the target, not to kk. If the
                                        // head lies within CenterDistance of the target's Y, one
                                        // step is added: to the target's Y when the X gap is
                                        // smaller, or to the head's Y otherwise.
                                        if (nextxyz.X == 0)//与inverter位于同一列或者不在header上
                                        {
                                            if (Math.Abs(kkss.X - MPVSLocation.X) < Math.Abs(kkss.Y - MPVSLocation.Y))//垂直向上
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kkss.X, kk.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }
                                            else
                                            {
                                                // Both outcomes here add the vertical step to the
                                                // head's Y. Only when the head is far from the
                                                // target's Y does the cable also run along X onto
                                                // the head.
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }



                                        }
                                        // kk is refreshed so that the next block and the next head
                                        // start from the cable's newest end.
                                        kk = CableXYZ[CableXYZ.Count - 1];
                                    }
                                    #endregion

                                    #region 往header方向走(右上方))
                                    // This block mirrors the left-side one, with two differences
                                    // in the found case. First, a candidate left of kk is accepted
                                    // within 2 × CenterDistance of kk's X; with CenterDistance 1,
                                    // a candidate 1.5 to the left is taken here but would be
                                    // rejected in the left block. Second, an extra check turns
                                    // toward the target's X when the head lines up with it. The
                                    // fallback below has the same extra check.
                                    if (kk.X > kkss.X)
                                    {
                                        XYZ nextxyz = XYZ.Zero;
                                        double nearestDistance = 9999999;
                                        MPVSClass Nextm = null;
                                        foreach (MPVSClass m in headList)
                                        {
                                            if (m.MPVSRowNumber > rownumburbefore && m.IsTheHeadPvCombiner && m.MPVSRowNumber != headList[headList.Count - 1].MPVSRowNumber)//第二排有两个开始
                                            {
                                                double distance = m.MPVSLocation.DistanceTo(kk);
                                                if (distance < nearestDistance)
                                                {
                                                    rownumburbefore = m.MPVSRowNumber;
                                                    nearestDistance = distance;
                                                    Nextm = m;
                                                    nextxyz = m.MPVSLocation;
                                                }

                                            }
                                        }
                                        if (nextxyz.X != 0)
                                        {
                                            if (nextxyz.X > kk.X || Math.Abs(nextxyz.X - kk.X) < CenterDistance*2)
                                            {
                                                if (Math.Abs(kk.X - nextxyz.X) < Math.Abs(kk.Y - nextxyz.Y))
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    // Otherwise, when the head lines up in X with the
                                                    // inverter, the cable turns to the inverter's X at the
                                                    // current Y instead of running to the head.
                                                    else if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(MPVSLocation.X, kk.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(nextxyz.X, kk.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(MPVSLocation.X, kk.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, nextxyz.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }

                                                }
                                            }

                                        }


                                        if (nextxyz.X == 0)//与inverter位于同一列或者不在header上
                                        {

                                            // In the fallback, the alignment check comes second,
                                            // so a head near the target's Y still gets the single
                                            // vertical step rather than the turn to the target's
                                            // X.
                                            if (Math.Abs(kkss.X - MPVSLocation.X) < Math.Abs(kkss.Y - MPVSLocation.Y))//垂直向上
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                }
                                                else if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    CableXYZ.Add(new XYZ(MPVSLocation.X, kk.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kkss.X, kk.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                }
                                                else if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    CableXYZ.Add(new XYZ(MPVSLocation.X, kk.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }
                                        }

                                        kk = CableXYZ[CableXYZ.Count - 1];
                                    }
                                    #endregion

                                    //循环结束条件
                                    if (Math.Abs(CableXYZ[CableXYZ.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {//X几乎一样，要么向下，要么向上
                                        // Leaving the head loop here skips all remaining heads
                                        // once the newest point is within CenterDistance of the
                                        // target's X. If that never happens, every head is tried
                                        // and the cable ends wherever the last step left it.
                                        break;
                                    }
                                }
                            }
                        }
                        // All four branches below add the same two points. The closing leg is
                        // therefore a vertical step at the end's X to the target's Y, then the
                        // point MPVSLocation itself, which also carries the target's Z. Example:
                        // end (40,5,0) and target (10,30,2) give (40,30,0), then (10,30,2).
                        XYZ endPoint = CableXYZ[CableXYZ.Count - 1];
                        if (MPVSLocation.Y > endPoint.Y)  //垂直向上
                        {
                           if(Math.Abs(endPoint.X-MPVSLocation.X)>Math.Abs(endPoint.Y-MPVSLocation.Y))//水平，垂直
                            {
                                 CableXYZ.Add(new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z));
                                 CableXYZ.Add(MPVSLocation);

                            }
                           else 
                            {
                                CableXYZ.Add(new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z));
                                CableXYZ.Add(MPVSLocation);

                            }
                        }
                        else
                        {
                            if (Math.Abs(endPoint.X - MPVSLocation.X) > Math.Abs(endPoint.Y - MPVSLocation.Y))//水平，垂直
                            {
                                CableXYZ.Add(new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z));
                                CableXYZ.Add(MPVSLocation);

                            }
                            else
                            {
                                CableXYZ.Add(new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z));
                                CableXYZ.Add(MPVSLocation);
                            }
                        }
                        // MPVSCode must have at least four characters. A shorter code makes
                        // Substring throw ArgumentOutOfRangeException, which ends the method for
                        // all remaining boxes. Boxes whose codes share their first four characters
                        // get the same cable name.
                        string cableName = "Cable_" + rowList[0].MPVSCode.Substring(0, 4);
                        // CaculateDepth takes the finished point list together with the CableDepth
                        // and MinestDistance fields. Its result goes with the same points into
                        // CreateRfaLine, so the route must be complete before either call.
                        List<XYZ> caloffset=CaculateDepth(Revit_Doc, CableXYZ, CableDepth, MinestDistance);
                        CreateRfaLine(Revit_Doc, cableName, CableXYZ,caloffset);
                    }
                }
                // In a row of several boxes, each box gets its own cable, whether or not it is the
                // head. A box that is not the head seeds headList with every flagged box of its
                // own row, so its first stop is its row's head. The head box starts with an empty
                // list.
                if ( rowList.Count > 1)
                {
                    for (int rowi = 0; rowi < rowList.Count; rowi++)
                    {
                        List<MPVSClass> headList = new List<MPVSClass>();
                        double bedY = rowList[rowi].MPVSLocation.Y;
                        double bedX = rowList[rowi].MPVSLocation.X;
                        if (rowList[rowi].IsTheHeadPvCombiner == false)
                        {
                            foreach (MPVSClass m in rowList)
                            {
                                if (m.IsTheHeadPvCombiner == true)
                                {
                                    headList.Add(m);
                                }
                            }
                        }
                        foreach (MPVSClass n in LeftDownList)
                        {
                            if (n.MPVSRowNumber > rowN)
                            {
                                if (Math.Abs(n.MPVSLocation.Y - bedY) < RowDistance && Math.Abs(n.MPVSLocation.X - bedX) < NextHorDistance)
                                {
                                    //第一种情况，如果是Head,Ｘ向对齐
                                    bedY = n.MPVSLocation.Y;
                                    bedX = n.MPVSLocation.X;
                                    if (!n.IsTheHeadPvCombiner)
                                    {
                                        foreach (MPVSClass m in LeftDownList)
                                        {
                                            if (m.MPVSRowNumber == n.MPVSRowNumber && m.IsTheHeadPvCombiner)
                                            {
                                                headList.Add(m);
                                                bedY = m.MPVSLocation.Y;
                                                bedX = m.MPVSLocation.X;
                                                break;
                                            }

                                        }
                                    }
                                    // Heads reached directly join only when the list already has
                                    // an entry and their X lies within CenterDistance of the last
                                    // entry, which keeps the chain in one column. Example: last
                                    // entry at X 100 and CenterDistance 2; a head at X 101 joins,
                                    // one at X 104 does not. For the head box, a head joins only
                                    // after a box that is not a head has first brought in its
                                    // row's head.
                                    if (n.IsTheHeadPvCombiner)
                                    {
                                        if (headList.Count > 0)
                                        {
                                            if (Math.Abs(headList[headList.Count - 1].MPVSLocation.X - n.MPVSLocation.X) < CenterDistance)
                                            {
                                                headList.Add(n);
                                            }
                                        }
                                    }

                                }

                            }
                        }
                        List<XYZ> CableXYZ = new List<XYZ>();
                        CableXYZ.Add(rowList[rowi].MPVSLocation);
                        int rownumburbefore = rowList[rowi].MPVSRowNumber - 1;
                        /////2015-09-01 去除head中，相同的列号
                        if (headList.Count > 2)
                        {
                            // This is the same code-based trimming as in the single-box branch,
                            // with the same in-place removal and end check.
                            string prex = "";//上一台的编号
                            for (int debn = 0; debn < headList.Count; debn++)
                            {
                                string nex = headList[debn].MPVSCode; //这次的编号 
                                if (nex != prex)
                                {
                                    prex = nex;
                                }
                                else
                                {
                                    headList.RemoveAt(debn);//删除当前的
                                }
                            }
                            if (headList[headList.Count - 1].MPVSCode == headList[headList.Count - 2].MPVSCode)
                            {
                                headList.RemoveAt(headList.Count - 1);
                            }
                        }
                        if (Math.Abs(CableXYZ[CableXYZ.Count - 1].X - MPVSLocation.X) > CenterDistance)//---左侧电缆还没有出去
                        {
                            XYZ kk = CableXYZ[CableXYZ.Count - 1];//
                            for (int k = 0; k < headList.Count; k++)
                            {
                                XYZ kkss = new XYZ(headList[k].MPVSLocation.X, headList[k].MPVSLocation.Y, kk.Z);
                                if (kkss.DistanceTo(kk) > 1)
                                {
                                    #region 往header方向走(左上方))
                                    if (kk.X < kkss.X)
                                    {
                                        XYZ nextxyz = XYZ.Zero;
                                        double nearestDistance = 9999999;
                                        MPVSClass Nextm = null;
                                        foreach (MPVSClass m in headList)//判断最近的比他排数大的
                                        {
                                            if (m.MPVSRowNumber > rownumburbefore && m.IsTheHeadPvCombiner && m.MPVSRowNumber != headList[headList.Count - 1].MPVSRowNumber)//第二排有两个开始
                                            {
                                                double distance = m.MPVSLocation.DistanceTo(kk);
                                                if (distance < nearestDistance)
                                                {
                                                    rownumburbefore = m.MPVSRowNumber;
                                                    nearestDistance = distance;
                                                    Nextm = m;
                                                    nextxyz = m.MPVSLocation;
                                                }

                                            }
                                        }
                                        if (nextxyz.X != 0)
                                        {

                                            // In this branch the left-side block has the target-X
                                            // alignment check in its found case, while the
                                            // right-side block below has none and accepts
                                            // candidates within a single CenterDistance.
                                            if (nextxyz.X > kk.X || Math.Abs(nextxyz.X - kk.X) < CenterDistance)
                                            {
                                                if (Math.Abs(kk.X - nextxyz.X) < Math.Abs(kk.Y - nextxyz.Y))
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(MPVSLocation.X, kk.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(nextxyz.X, kk.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(MPVSLocation.X, kk.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, nextxyz.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }

                                                }
                                            }
                                        }
                                        if (nextxyz.X == 0)//与inverter位于同一列或者不在header上
                                        {
                                            if (Math.Abs(kkss.X - MPVSLocation.X) < Math.Abs(kkss.Y - MPVSLocation.Y))//垂直向上
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                }
                                                // This test is a separate if rather than part of an
                                                // else chain, so it runs after the one above. A head
                                                // near the target's Y but not its X adds (kk.X,
                                                // target Y), then (kkss.X, kk.Y) and the head, where
                                                // kk is still the point from before that first step.
                                                // A head near the target's X adds (kk.X, target Y),
                                                // twice if it is also near the target's Y.
                                                if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kkss.X, kk.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                }
                                                // Likewise a separate test: a head near the target's
                                                // X adds (kk.X, target Y) after whatever the test
                                                // above added.
                                                if (Math.Abs(kkss.X - MPVSLocation.X) < CenterDistance)
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }



                                        }
                                        kk = CableXYZ[CableXYZ.Count - 1];
                                    }
                                    #endregion

                                    #region 往header方向走(右上方))
                                    // This right-side block has no target-X alignment check and
                                    // uses a single CenterDistance window for candidates left of
                                    // kk. Both differ from the single-box branch.
                                    if (kk.X > kkss.X)
                                    {
                                        XYZ nextxyz = XYZ.Zero;
                                        double nearestDistance = 9999999;
                                        MPVSClass Nextm = null;
                                        foreach (MPVSClass m in headList)//判断最近的比他排数大的
                                        {
                                            if (m.MPVSRowNumber > rownumburbefore && m.IsTheHeadPvCombiner && m.MPVSRowNumber != headList[headList.Count - 1].MPVSRowNumber)//第二排有两个开始
                                            {
                                                double distance = m.MPVSLocation.DistanceTo(kk);
                                                if (distance < nearestDistance)
                                                {
                                                    rownumburbefore = m.MPVSRowNumber;
                                                    nearestDistance = distance;
                                                    Nextm = m;
                                                    nextxyz = m.MPVSLocation;
                                                }

                                            }
                                        }
                                        if (nextxyz.X != 0)
                                        {
                                            if (nextxyz.X > kk.X || Math.Abs(nextxyz.X - kk.X) < CenterDistance)
                                            {
                                                if (Math.Abs(kk.X - nextxyz.X) < Math.Abs(kk.Y - nextxyz.Y))
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(nextxyz.X, kk.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs(nextxyz.Y - MPVSLocation.Y) < CenterDistance)
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                    }
                                                    else
                                                    {
                                                        CableXYZ.Add(new XYZ(kk.X, nextxyz.Y, kk.Z));
                                                        CableXYZ.Add(new XYZ(nextxyz.X, nextxyz.Y, kk.Z));
                                                    }

                                                }
                                            }

                                        }

                                        if (nextxyz.X == 0)//与inverter位于同一列或者不在header上
                                        {

                                            if (Math.Abs(kkss.X - MPVSLocation.X) < Math.Abs(kkss.Y - MPVSLocation.Y))//垂直向上
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, MPVSLocation.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kkss.X, kk.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }
                                            else
                                            {
                                                if (Math.Abs(kkss.Y - MPVSLocation.Y) < CenterDistance)//只有0.8米的高度
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                }
                                                else
                                                {
                                                    CableXYZ.Add(new XYZ(kk.X, kkss.Y, kk.Z));
                                                    CableXYZ.Add(new XYZ(kkss.X, kkss.Y, kk.Z));
                                                }
                                            }
                                        }

                                        kk = CableXYZ[CableXYZ.Count - 1];
                                    }
                                    #endregion

                                    //循环结束条件
                                    if (Math.Abs(CableXYZ[CableXYZ.Count - 1].X - MPVSLocation.X) < CenterDistance)
                                    {//X几乎一样，要么向下，要么向上
                                        break;
                                    }
                                }
                            }
                        }
                        // Both branches add the same two points, as in the single-box branch: a
                        // step at the end's X to the target's Y, then MPVSLocation.
                        XYZ endPoint = CableXYZ[CableXYZ.Count - 1];
                        if (Math.Abs(endPoint.X - MPVSLocation.X) > Math.Abs(endPoint.Y - MPVSLocation.Y))//水平，垂直
                        {
                            CableXYZ.Add(new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z));
                            CableXYZ.Add(MPVSLocation);
                        }
                        else
                        {
                            CableXYZ.Add(new XYZ(endPoint.X, MPVSLocation.Y, endPoint.Z));
                            CableXYZ.Add(MPVSLocation);
                        }

                        // Takes the first four characters, as the single-box branch does.
                        string cableName = "Cable_" + rowList[rowi].MPVSCode.Substring(0, 4);
                        // Each box in the row makes its own CaculateDepth and CreateRfaLine calls,
                        // so a row of n boxes yields n cables.
                        List<XYZ> caloffset = CaculateDepth(Revit_Doc, CableXYZ, CableDepth, MinestDistance);
                        CreateRfaLine(Revit_Doc, cableName, CableXYZ, caloffset);
                    }
                }
            }
        }
    }
}

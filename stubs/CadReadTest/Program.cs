// Plain stand-in for the outside CAD text reader that ReadCadText starts: the real program reads the
// texts of a DWG drawing; this one only says what it is.
using System;

class Program
{
    static void Main()
    {
        Console.WriteLine("CadReadTest: stand-in for the CAD text reader; it reads no drawing.");
    }
}

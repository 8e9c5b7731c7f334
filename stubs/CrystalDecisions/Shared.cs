// Stand-in for Crystal Reports' CrystalDecisions.Shared enums PaperSize and PaperOrientation.
// PaperSize follows System.Drawing.Printing.PaperKind numbering (the host casts PaperSize.RawKind to it).
namespace CrystalDecisions.Shared
{
    public enum PaperSize
    {
        DefaultPaperSize = 0,
        PaperLetter = 1,
        PaperLetterSmall = 2,
        PaperTabloid = 3,
        PaperLedger = 4,
        PaperLegal = 5,
        PaperStatement = 6,
        PaperExecutive = 7,
        PaperA3 = 8,
        PaperA4 = 9,
        PaperA4Small = 10,
        PaperA5 = 11,
        PaperB4 = 12,
        PaperB5 = 13,
        PaperFolio = 14,
        PaperQuarto = 15,
        Paper10x14 = 16,
        Paper11x17 = 17,
        PaperNote = 18
    }

    public enum PaperOrientation
    {
        DefaultPaperOrientation = 0,
        Portrait = 1,
        Landscape = 2
    }
}

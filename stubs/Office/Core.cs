// Stand-in for Microsoft.Office.Core (office.dll): only the enums and interfaces that AccessCM.cs
// names, for compiling. Nothing in the stand-in Access hands these out. Member values are the
// stand-in's own (distinct within each enum); only the names matter to the code.
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Only msoTrue and msoFalse exist; office.dll also defines msoTriStateMixed, msoCTrue and
    /// msoTriStateToggle, so code that names them does not compile here.
    /// </summary>
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
    public enum MsoAutomationSecurity { msoAutomationSecurityLow = 1, msoAutomationSecurityByUI = 2, msoAutomationSecurityForceDisable = 3 }
    public enum MsoTextStrike { msoSingleStrike = 1, msoDoubleStrike }
    public enum MsoTextUnderlineType
    {
        msoUnderlineSingleLine = 1, msoUnderlineDoubleLine, msoUnderlineHeavyLine,
        msoUnderlineDottedLine, msoUnderlineDottedHeavyLine, msoUnderlineDashLine, msoUnderlineDashHeavyLine, msoUnderlineDashLongLine,
        msoUnderlineDashLongHeavyLine, msoUnderlineDotDashLine, msoUnderlineDotDashHeavyLine, msoUnderlineDotDotDashLine,
        msoUnderlineDotDotDashHeavyLine, msoUnderlineWavyLine, msoUnderlineWavyHeavyLine, msoUnderlineWavyDoubleLine
    }
    public enum MsoSoftEdgeType { msoSoftEdgeTypeNone = 0, msoSoftEdgeType1, msoSoftEdgeType2, msoSoftEdgeType3, msoSoftEdgeType4, msoSoftEdgeType5, msoSoftEdgeType6 }
    public enum MsoPresetTexture
    {
        msoTexturePapyrus = 1, msoTextureCanvas, msoTextureDenim, msoTextureWovenMat, msoTextureWaterDroplets,
        msoTexturePaperBag, msoTextureFishFossil, msoTextureSand, msoTextureGreenMarble, msoTextureWhiteMarble, msoTextureBrownMarble,
        msoTextureGranite, msoTextureNewsprint, msoTextureRecycledPaper, msoTextureParchment, msoTextureStationery, msoTextureBlueTissuePaper,
        msoTexturePinkTissuePaper, msoTexturePurpleMesh, msoTextureBouquet, msoTextureCork, msoTextureWalnut, msoTextureOak, msoTextureMediumWood
    }
    public enum MsoPatternType
    {
        msoPattern5Percent = 1, msoPattern10Percent, msoPattern20Percent, msoPattern25Percent, msoPattern30Percent,
        msoPattern40Percent, msoPattern50Percent, msoPattern60Percent, msoPattern70Percent, msoPattern75Percent, msoPattern80Percent,
        msoPattern90Percent, msoPatternLightDownwardDiagonal, msoPatternLightUpwardDiagonal, msoPatternDarkDownwardDiagonal,
        msoPatternDarkUpwardDiagonal, msoPatternWideDownwardDiagonal, msoPatternWideUpwardDiagonal, msoPatternLightVertical,
        msoPatternLightHorizontal, msoPatternNarrowVertical, msoPatternNarrowHorizontal, msoPatternDarkVertical, msoPatternDarkHorizontal,
        msoPatternDashedDownwardDiagonal, msoPatternDashedUpwardDiagonal, msoPatternDashedHorizontal, msoPatternDashedVertical,
        msoPatternSmallConfetti, msoPatternLargeConfetti, msoPatternZigZag, msoPatternWave, msoPatternDiagonalBrick, msoPatternHorizontalBrick,
        msoPatternWeave, msoPatternPlaid, msoPatternDivot, msoPatternDottedGrid, msoPatternDottedDiamond, msoPatternShingle, msoPatternTrellis,
        msoPatternSphere, msoPatternSmallGrid, msoPatternLargeGrid, msoPatternSmallCheckerBoard, msoPatternLargeCheckerBoard,
        msoPatternOutlinedDiamond, msoPatternSolidDiamond, msoPatternDiagonalCross, msoPatternCross, msoPatternDownwardDiagonal,
        msoPatternUpwardDiagonal, msoPatternHorizontal, msoPatternVertical, msoPatternMixed
    }
    public enum MsoArrowheadStyle { msoArrowheadNone = 1, msoArrowheadTriangle, msoArrowheadOpen, msoArrowheadStealth, msoArrowheadDiamond, msoArrowheadOval, msoArrowheadStyleMixed }
    public enum MsoArrowheadWidth { msoArrowheadNarrow = 1, msoArrowheadWidthMedium, msoArrowheadWide, msoArrowheadWidthMixed }
    public enum MsoArrowheadLength { msoArrowheadShort = 1, msoArrowheadLengthMedium, msoArrowheadLong, msoArrowheadLengthMixed }

    /// <summary>RGB: 0x00BBGGRR</summary>
    public interface ColorFormat { int RGB { get; set; } }
    public interface FillFormat { ColorFormat ForeColor { get; } }
    public interface Font2
    {
        MsoTriState Bold { get; set; }
        MsoTriState Italic { get; set; }
        MsoTriState Superscript { get; set; }
        MsoTriState Subscript { get; set; }
        MsoTextUnderlineType UnderlineStyle { get; set; }
        MsoTextStrike Strike { get; set; }
        FillFormat Fill { get; }
    }
    public interface GlowFormat { float Radius { get; set; } float Transparency { get; set; } ColorFormat Color { get; } }
    public interface SoftEdgeFormat { MsoSoftEdgeType Type { get; set; } }
}

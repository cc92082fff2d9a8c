/*
 * Mirrors Office integer constants as .NET enums so that interop calls pass the exact numbers COM
 * expects; members are not listed in numeric order, so go by the explicit values.
 */
namespace Microsoft.Office.Core {
    public enum MsoAutoSize {
        msoAutoSizeMixed = -2,
        msoAutoSizeNone = 0,
        msoAutoSizeShapeToFitText = 1,
        msoAutoSizeTextToFitShape = 2
    }

    public enum MsoDocProperties
    {
        msoPropertyTypeBoolean = 2,
        msoPropertyTypeDate = 3,
        msoPropertyTypeFloat = 5,
        /// <summary>
        /// Storage.Write uses msoPropertyTypeString when it records an XML part id.
        /// </summary>
        msoPropertyTypeNumber = 1,
        msoPropertyTypeString = 4
    }

    public enum MsoScaleFrom {
        msoScaleFromBottomRight = 2,
        msoScaleFromMiddle = 1,
        msoScaleFromTopLeft = 0
    }

    public enum MsoTriState {
        msoCTrue = 1,
        msoFalse = 0,
        msoTriStateMixed = -2,
        msoTriStateToggle = -3,
        /// <summary>
        /// msoTrue is -1, not 1; msoCTrue is the separate value 1.
        /// </summary>
        msoTrue = -1
    }
}

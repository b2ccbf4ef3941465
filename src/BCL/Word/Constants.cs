namespace SolmeRen.BCL.Word
{
    /// <summary>
    /// Zero continues and -1 cancels; default(cnvResponse) is CNV_CONTINUE.
    /// </summary>
    public enum cnvResponse : int
    {
        CNV_CONTINUE = 0,
        CNV_CANCEL = -1
    }

    /// <summary>
    /// Numbering starts at 1, so an unassigned field holds 0, which matches no member.
    /// </summary>
    public enum optDocumentType : int
    {
        DOCTYPE_SINGLE_COLUMN = 1,
        DOCTYPE_MULTI_COLUMN = 2,
        DOCTYPE_PLEADING = 3
    }

    /// <summary>
    /// Zero is CNV_METHOD_DEFAULT, so an unset value selects the default method.
    /// </summary>
    public enum optConversionMethod : int
    {
        CNV_METHOD_DEFAULT = 0,
        CNV_METHOD_USE_SPACES_AND_TABS = 1,
        CNV_METHOD_USE_TEXTBOXES = 2,
        CNV_METHOD_TEXT_FLOW = 3
    }

    public enum optOcr : int
    {
        OPT_OCR_TEXT_IMAGE = 0,
        OPT_OCR_TEXTONLY = 1,
        OPT_OCR_IMAGEONLY = 2
    }

    public enum optBkmk : int
    {
        OPT_BKMK_NONE = 0,
        OPT_BKMK_PAGE_START = 1,
        OPT_BKMK_PDF_EXTRACT = 2,
    }

    /// <summary>
    /// Values are explicit and leave a gap between 3 and 10, so adding a member does not renumber
    /// the others.
    /// </summary>
    public enum optOutputDocumentFormat : int
    {
        OPT_OUTPUT_RTF = 1,
        OPT_OUTPUT_DOC_VIA_OFFICE = 2,						/*Output via Microsft Office */
        OPT_OUTPUT_DOCX_VIA_OFFICE = 3,						/*Output via Microsft Office */
        OPT_OUTPUT_DOC = 10,
        OPT_OUTPUT_DOCX = 11,
    }

    /// <summary>
    /// Codes are HRESULT-style with the top bit set, so every member, warnings included, is
    /// negative as an int. unchecked lets literals above int.MaxValue compile.
    /// </summary>
    public enum hrError : int
    {
        /// <summary>
        /// Sits one below the first numbered code, outside the 0x80050000 series.
        /// </summary>
        ERROR_UNKNOWN                        = unchecked((int)0x8004FFFF),      /* Unknown error */
        /// <summary>
        /// Codes count up by one from here; 0x80050000 as an int is -2147155968.
        /// </summary>
        ERROR_DLL_NOTFOUND                   = unchecked((int)0x80050000),      /* unable to find required DLL or executable */
        ERROR_PERMISSIONS                    = unchecked((int)0x80050001),       /* unable to create required temp files or directory */
        ERROR_CREATE_OUTFILE                 = unchecked((int)0x80050002),       /* unable to create output file */
        ERROR_OPEN_INPUTFILE                 = unchecked((int)0x80050003),      /* unable to open input file */
        ERROR_INVALID_PARAM                  = unchecked((int)0x80050004),      /* invalid parameter */
        ERROR_CREATE_TMP_FILE                = unchecked((int)0x80050005),      /* error creating temporary file */
        ERROR_INTERNAL                       = unchecked((int)0x80050006),      /* internal error */
        ERROR_OUT_OF_MEMORY                  = unchecked((int)0x80050007),      /* out of memory */
        ERROR_FILE_TIMEOUT                   = unchecked((int)0x80050008),      /* timeout converting a page */
        ERROR_LOAD_LICENSE_MODULE            = unchecked((int)0x80050009),      /* unable to load required license module */
        ERROR_CHECK_LICENSE_FAILED           = unchecked((int)0x8005000A),      /* license check failed */
        ERROR_INVALID_LICENSE_KEY            = unchecked((int)0x8005000B),      /* invalid license key */
        ERROR_LICENSE_EXPIRED                = unchecked((int)0x8005000C),      /* license key expired */
        ERROR_INVALID_SETUP                  = unchecked((int)0x8005000D),      /* improperly installed or corrupted installation */
        ERROR_USER_CANCEL                    = unchecked((int)0x8005000E),      /* user cancellation */
        ERROR_SAVEAS_DOC                     = unchecked((int)0x8005000F),
        ERROR_FILE_CONVERSION_TIMEOUT        = unchecked((int)0x80050010),
        ERROR_PROCESS_GONE                   = unchecked((int)0x80050011),      /* cscript.exe is abnormally gone */
        ERROR_OPEN_APP                       = unchecked((int)0x80050012),      /* cannot open application file: %s */
        ERROR_SET_APP_SETTING                = unchecked((int)0x80050013),      /* Conversion process cannot control application: %s */
        ERROR_PASSWORD_PROTECTED             = unchecked((int)0x80050014),
        ERROR_USER_MISMATCH                  = unchecked((int)0x80050015),
        ERROR_SET_TEMP_DATA                  = unchecked((int)0x80050016),
        ERROR_PAGE_TOO_LARGE                 = unchecked((int)0x80050017),
        ERROR_FEATURE_NOT_ENABLED            = unchecked((int)0x80050018),
        /// <summary>
        /// Named as a warning yet negative like the errors, so a sign test alone cannot tell
        /// warnings from errors.
        /// </summary>
        WARNING_JBIG2_IMAGES_SKIPPED         = unchecked((int)0x80050019),      /* one or more jbig2 encoded images were removed that this application cannot open */
        ERROR_INSUFFICIENT_LOCAL_CREDITS     = unchecked((int)0x8005001A),      /* tried to deduct more than available credits from a local metering data structure */
        WARNING_MINUSCULE_FONTS_SKIPPED      = unchecked((int)0x8005001B)       /* one or more fontsize=1 text objects were skipped dueing processing */
    }
}

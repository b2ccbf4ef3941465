#region Namespaces

using System;
using System.IO;
using System.Runtime.CompilerServices;
using SolmeRen.Core.Tools;
#endregion

namespace SolmeRen.Core {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Holds the license strings as literals. Each call returns the same text.
    /// </summary>
    sealed class BnConfig {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAsposeLicense() {
            return
                @"<ASPOSE_LICENSE_PLACEHOLDER>";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetBCLLicense() {
            return "<LICENSE_KEY_PLACEHOLDER>"; 
        }
    }
}

namespace SolmeRen.Core
{
    using System;
    using System.IO;

    /// <summary>
    /// Chooses a converter by output file extension, or by action code for PDF tools.
    /// </summary>
    sealed class BnConvertFactory
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SolmeRen.Core.Tools.SolmeRen Get(SolmeRen.Core.Entity.ConvertOption o) {
            SolmeRen.Core.Tools.SolmeRen converter;

             // GetExtension returns null only for a null path. A path without an extension gives
             // an empty string, which matches no case, so the result is null.
             var extension = Path.GetExtension(o.OutPath);
             if (extension == null) {
                return null;
             }

             converter = null;
             // Actions starting with "3-" are PDF tools picked by action code. All others are
             // picked by output extension, compared in lower case.
             bool isPdfTool = o.action.StartsWith("3-");

             if (!isPdfTool) {
                switch (extension.ToLower()) {
                    case ".ppt":
                    case ".pptx":
                        converter = new BnPptConverter();
                        break;
                    case ".pdf":
                        converter = new BnPdfConverter();
                        break;
                    case ".doc":
                    case ".docx":
                        converter = new BnWordConverter();
                        break;
                    case ".xls":
                    case ".xlsx":
                        converter = new BnExcelConverter();
                        break;
                    case ".html":
                        converter = new BnHtmlConverter();
                        break;
                    case ".txt":
                        converter = new BnTextConverter();
                        break;
                    case ".png":
                        converter = new BnImgConverter();
                        break;
                    case ".epub":
                        converter = new BnEpubConverter();
                        break;
                }
            } else {
                if (o.action == null) {
                    return converter;
                }
                
                //拆分
                if (o.action == "3-01") {
                    converter = new SplitConvert();
                }
                //解密
                else if (o.action == "3-02") {
                     converter = new DecryptConvert();
                     // For decryption, the PageRange field carries the password.
                     o.FilePwd = o.PageRange;
                }
                //压缩
                else if (o.action == "3-03") {
                    converter = new ComopressConvert() ;
                }
                //图片提取
                else if (o.action == "3-05") {
                     converter = new ExtractImagesConvert();
                }
            }

            // This is null when no extension or action code matches, so callers must handle null.
            return converter;

        }
    }
}

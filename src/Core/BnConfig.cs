#region Namespaces

using System;
using System.IO;
using System.Runtime.CompilerServices;
using SolmeRen.Core.Tools;
#endregion

namespace SolmeRen.Core {
    using System.Runtime.CompilerServices;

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

    sealed class BnConvertFactory
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SolmeRen.Core.Tools.SolmeRen Get(SolmeRen.Core.Entity.ConvertOption o) {
            string c = null;
            SolmeRen.Core.Tools.SolmeRen e;

             var extension = (String) Path.GetExtension(o.OutPath);
             c = extension;
             if (c == null) {
                return null;
             }

             e = null;
             bool addSecurity = o.action.StartsWith("3-");

             if (!addSecurity) {
                string text = c.ToLower();

                switch (text) {
                    case ".ppt":
                    case ".pptx":
                        e = new BnPptConverter();
                        break;
                    case ".pdf":
                        e = new BnPdfConverter();
                        break;
                    case ".doc":
                    case ".docx":
                        e = new BnWordConverter();
                        break;
                    case ".xls":
                    case ".xlsx":
                        e = new BnExcelConverter();
                        break;
                    case ".html":
                        e = new BnHtmlConverter();
                        break;
                    case ".txt":
                        e = new BnTextConverter();
                        break;
                    case ".png":
                        e = new BnImgConverter();
                        break;
                    case ".epub":
                        e = new BnEpubConverter();
                        break;
                }
            } else {
                var parameters = o.action;
                string text2 = parameters;

                if ((text2 == null)) {
                    return e;
                }
                
                //拆分
                if (((String) text2 == "3-01")) {
                    e = new SplitConvert();
                }
                //解密
                else if (((String) text2 == "3-02")) {
                     e = new DecryptConvert();
                     o.FilePwd = o.PageRange;
                }
                //压缩
                else if (((String) text2 == "3-03")) {
                    e = new ComopressConvert() ;
                }
                //图片提取
                else if (((String) text2 == "3-05")) {
                     e = new ExtractImagesConvert();
                }
            }

            var fromResult = e;
            return fromResult;

        }
    }
}

/*
 * Input list and single output path consumed by BnPdfUtils.Merge and ImageToPdf.
 */
using System.Collections.Generic;

namespace SolmeRen.Core.Entity
{
    /// <summary>
    /// ファイル合併タイプ操作
    /// </summary>
    public class MergeOptions
    {
        public List<MergeFile> InputFiles { get; set; }
        public string OutPath { get; set; }
    }
}

/*
 * Defines conversion categories. A ConvertFunc groups SubFuncs under a name and image, while each
 * SubFunc describes one conversion type identified by its Key. The SubFunc supplies display text
 * and a target extension, and Key alone decides equality.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;

namespace SolmeRen.ViewModel
{
    public class ConvertFunc
    {
        public string Name { get; private set; }
        public object Image { get; private set; }
        public ReadOnlyCollection<SubFunc> SubFuncs { get; private set; }
        public ConvertFunc(string name, object image, IList<SubFunc> subFuncs)
        {
            this.Name = name;
            this.Image = image;
            // ReadOnlyCollection wraps the given list without copying it. Later changes to that
            // list show through, and a null list throws.
            SubFuncs = new ReadOnlyCollection<SubFunc>(subFuncs);
        }

        /// <summary>
        /// Returning Name makes any text rendering of the object show its display name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    public class SubFunc
    {
        public SubFunc() { }

        /// <summary>
        /// 转换类型标记
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 转换类型名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 转换类型文件 URL
        /// </summary>
        public object ImageUrl { get; set; }

        /// <summary>
        /// 转换类型文件
        /// </summary>
        public object Image { get; set; }

        /// <summary>
        /// 首句提示信息
        /// </summary>
        public string Info0
        {
            get
            {
                string content = "Drag File(s) Here";

                // A key starting with "1-" or "3-" selects the PDF prompt. For example, "1-a"
                // gives "Drag PDF File(s) Here", while "2-a" or a null key keeps the generic text.
                if (!String.IsNullOrEmpty(this.Key) && (this.Key.StartsWith("1-") || this.Key.StartsWith("3-")))
                {
                    content = "Drag PDF File(s) Here";
                }

                return content;
            }
        }
        public string Info { get; set; }

        public string TargetExt { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two SubFuncs match when their Keys are equal, and all other fields are ignored. A null
        /// argument or a non-SubFunc gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool state = false;
            SubFunc sf = obj as SubFunc;

            if (sf == null)
            {
                state = false;
            }
            else
            {
                state = Key.Equals(sf.Key);
            }

            return state;
        }
    }
}

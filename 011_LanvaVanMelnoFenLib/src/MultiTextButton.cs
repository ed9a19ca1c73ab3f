/*
 * A button that keeps a list of captions and shows the one at TextIndex; the list is never empty,
 * so the current index always has a caption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
namespace LanvaVan.MelnoFen.Lib{
    public partial class MultiTextButton : Button {
        /// <summary>
        /// Starts with one empty caption so that index 0 is valid from the start.
        /// </summary>
        readonly List<string> _texts = new List<string>(new string[] { "" });
        private int _textIndex;
        public MultiTextButton() {
            this.InitializeComponent();
        }
        [DefaultValue("")]
        public new string Text {
            get {
                return base.Text;
            }
            set {
                // Also stores the value in the current slot, so the caption survives switching the
                // index away and back.
                this._texts[this._textIndex] = value;
                base.Text = value;
            }
        }
        [DefaultValue(new string[] { "" })]
        public string[] Texts {
            get {
                return this._texts.ToArray();
            }
            // Null or empty input leaves one empty caption. An index past the end is clamped to
            // the last entry, e.g. index 3 with two captions becomes 1.
            set {
                this._texts.Clear();
                if (value == null || value.Length == 0) {
                    this._texts.Add("");
                } else {
                    this._texts.AddRange(value);
                }
                if (this._textIndex >= this._texts.Count) {
                    this._textIndex = this._texts.Count - 1;
                }
                base.Text = this._texts[this._textIndex];
            }
        }
        [DefaultValue(0)]
        public int TextIndex {
            get {
                return this._textIndex;
            }
            // Large indexes grow the list with empty captions instead of being rejected: TextIndex
            // = 3 with {"A","B"} gives {"A","B","",""} and shows an empty caption.
            set {
                if (value < 0) {
                    throw new ArgumentException();
                }
                this._textIndex = value;
                while (this._textIndex >= this._texts.Count) {
                    this._texts.Add("");
                }
                base.Text = this._texts[this._textIndex];
            }
        }
    }
}

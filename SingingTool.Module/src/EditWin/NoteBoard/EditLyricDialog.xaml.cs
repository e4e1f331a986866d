/*
 * A lyric-editing window owned by the application's main window. The constructor fills the text
 * box and keeps the starting lyric. OK rewrites line breaks and spaces, then submits only a
 * changed lyric that passes the illegal-character check, storing it in ValidatedLyric and closing
 * with DialogResult true. An unchanged lyric or Cancel closes with DialogResult false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.NoteBoard
{
    /// <summary>
    /// EditLyricDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EditLyricDialog : Window
    {
        private string _initialLyric = string.Empty;
        /// <summary>
        /// Starts as the given lyric and is also overwritten when the check fails, so it is
        /// meaningful as a result only after DialogResult is true.
        /// </summary>
        public string ValidatedLyric = string.Empty;

        public EditLyricDialog(string lyric)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            lyricTextBox.Text = lyric;
            _initialLyric = lyric;//这里只保存歌词初始显示值用于对比文本是否有修改
            ValidatedLyric = lyric;//这里保存一份歌词
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessText();
        }

        /// <summary>
        /// 处理编辑歌词的文本框
        /// </summary>
        private void ProcessText()
        {
            //因为歌词中可能包含回车和空格字符，方便用户输入会将回车处理为连续的“。”，空格处理为逗号
            string processString = lyricTextBox.Text;
            // Line breaks are replaced before spaces; for example "a b\r\nc" becomes "a,b。c".
            processString = processString.Replace("\r\n", "。");
            processString = processString.Replace(" ", ",");
            //处理过后的文本和原本的进行对比，如果有差异则视为修改
            if (processString != _initialLyric)
            {
                //校验是否有不支持的字符，有的话则返回修改
                bool hasIllegalChar = Controller.Util.LyricValidation.LyricValidationUtil.HasIllegalCharacter(processString,
                    out _, out string validatedLyric);
                if (!hasIllegalChar)
                {
                    ValidatedLyric = validatedLyric;
                    DialogResult = true;
                    Close();
                }
                else
                {
                    // Updated even when the check fails; the window stays open for another
                    // attempt.
                    ValidatedLyric = validatedLyric;
                    MessageBox.Show("歌词中包含非法字符，请修改后再试");
                }
            }
            else//没有修改的话就返回FALSE
            {
                this.DialogResult = false;
                this.Close();
            }
        }
    }
}

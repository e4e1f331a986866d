/*
 * Holds the state of a feedback form as WPF dependency properties for the window to bind to.
 * Json.NET serialises only the members marked JsonProperty: project JSON, UUID, client version,
 * the three feedback texts and the mail. The check flags are bindable but never serialised.
 * BoolToVisibleConverter turns a bound boolean into Visible or Hidden.
 */
using Newtonsoft.Json;
using SingingTool.Controller;
using SingingTool.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using SingingTool.Const;

namespace SingingTool.Module.Feedback
{
    /// <summary>
    /// With opt-in serialisation only JsonProperty members are written, so DependencyObject's own
    /// public members, such as Dispatcher, stay out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FeedbackViewModel:DependencyObject
    {
        /// <summary>
        /// Defaults: the like option is checked and dislike and suggestion are not. Texts start as
        /// empty strings, project upload is on and email is off.
        /// </summary>
        public static readonly DependencyProperty CheckLikeBtnProperty =
            DependencyProperty.Register("CheckLikeBtn", typeof(bool), typeof(FeedbackViewModel),new PropertyMetadata(true)); 
        public static readonly DependencyProperty CheckDislikeBtnProperty =
            DependencyProperty.Register("CheckDislikeBtn", typeof(bool), typeof(FeedbackViewModel),new PropertyMetadata(false)); 
        public static readonly DependencyProperty CheckSuggestionBtnProperty =
            DependencyProperty.Register("CheckSuggestionBtn", typeof(bool), typeof(FeedbackViewModel),new PropertyMetadata(false)); 
        public static readonly DependencyProperty LikeContentProperty =
            DependencyProperty.Register("LikeContent", typeof(string), typeof(FeedbackViewModel),new PropertyMetadata(""));
        public static readonly DependencyProperty DislikeContentProperty =
            DependencyProperty.Register("DislikeContent", typeof(string), typeof(FeedbackViewModel),new PropertyMetadata("")); 
        public static readonly DependencyProperty SuggestionContentProperty =
            DependencyProperty.Register("SuggestionContent", typeof(string), typeof(FeedbackViewModel),new PropertyMetadata("")); 
        public static readonly DependencyProperty UserMailProperty =
            DependencyProperty.Register("UserMail", typeof(string), typeof(FeedbackViewModel),new PropertyMetadata(""));
        public static readonly DependencyProperty CheckProjectUploadProperty =
            DependencyProperty.Register("CheckProjectUpload", typeof(bool), typeof(FeedbackViewModel), new PropertyMetadata(true));
        public static readonly DependencyProperty CheckUserEmailProperty = 
            DependencyProperty.Register("CheckUserEmail", typeof(bool), typeof(FeedbackViewModel), new PropertyMetadata(false));

        [JsonProperty]
        public string ProjectJsonStr { get; set; }
        [JsonProperty]
        public string UUID { get; set; }
        /// <summary>
        /// Getter-only, so it is written from the constant on serialisation and cannot be set when
        /// deserialising.
        /// </summary>
        [JsonProperty]
        public string ClientVer
        {
            get { return ToolConstValues.ClientVersion; }
        }
        /// <summary>
        /// These check flags have no JsonProperty and exist only for binding.
        /// </summary>
        public bool CheckLikeBtn
        {
            get { return (bool) GetValue(CheckLikeBtnProperty); }
            set { SetValue(CheckLikeBtnProperty,value);}
        }
        public bool CheckDislikeBtn
        {
            get { return (bool) GetValue(CheckDislikeBtnProperty); }
            set { SetValue(CheckDislikeBtnProperty,value);}
        }
        public bool CheckSuggestionBtn
        {
            get { return (bool) GetValue(CheckSuggestionBtnProperty); }
            set { SetValue(CheckSuggestionBtnProperty,value);}
        }
        /// <summary>
        /// Serialised even when its matching check box is off, so the text is sent regardless of
        /// the selection.
        /// </summary>
        [JsonProperty]
        public string LikeContent
        {
            get { return (string) GetValue(LikeContentProperty); }
            set { SetValue(LikeContentProperty,value);}
        }
        [JsonProperty]
        public string DislikeContent
        {
            get { return (string) GetValue(DislikeContentProperty); }
            set { SetValue(DislikeContentProperty,value);}
        }
        [JsonProperty]
        public string SuggestionContent    
        {
            get { return (string) GetValue(SuggestionContentProperty); }
            set { SetValue(SuggestionContentProperty,value);}
        }
        [JsonProperty]
        public string UserMail
        {
            get { return (string) GetValue(UserMailProperty); }
            set { SetValue(UserMailProperty,value);}
        }

        public bool CheckProjectUpload
        {
            get { return (bool) GetValue(CheckProjectUploadProperty); }
            set { SetValue(CheckProjectUploadProperty,value);}
        }

        public bool CheckUserEmail
        {
            get { return (bool) GetValue(CheckUserEmailProperty); }
            set {  SetValue(CheckUserEmailProperty,value);}
        }
    }

    class BoolToVisibleConverter:System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-bool input, null included, passes through unchanged. False maps to Hidden, which
            // keeps layout space, rather than Collapsed.
            if (value is bool)
            {
                if ((bool)value)
                {
                    return Visibility.Visible;
                }                
                else
                {
                    return Visibility.Hidden;
                }
            }               
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a two-way binding through this converter throws.
            throw new NotSupportedException();
        }
    }
}

/*
 * Defines a client that sends user comments to a web service, and two WPF value converters for
 * bindings. One converter turns an HTML string into plain text. The other decides whether an
 * element is shown, using a flag, a download state and a hide value.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CommentAPI.Request;

internal sealed partial class CommentServiceClient : WebServiceCaller2, ICommentClient
{
    public CommentServiceClient(string rangeID) : base(rangeID)
    {


    }

    public async Task<ServerResponse<object>> AddComment(UserAddCommentRequest request)
    {
        // Sends the request to the "UserAddComment" operation of "CommentLogic" and hands back the
        // server's response with an untyped payload.
        return await SendAsync<object>("CommentLogic", "UserAddComment", request, null);
    }
}

namespace App.Ui
{
    public sealed class HtmlToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        Windows.Data.Html.HtmlUtilities.ConvertToText((string)value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }


    public sealed class RunningVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-bool first value is treated as false.
            bool? flag = values[0] as bool?;
            if (!flag.HasValue) flag = false;

            // While the state binding has no value yet, the element stays collapsed; the state is
            // not cast in that case.
            if (values[1] == DependencyProperty.UnsetValue) return Visibility.Collapsed;

            DownloadState state = (DownloadState)values[1];

            // A hide value that is unset or not a bool counts as false, like the first value.
            if ((values[2] as bool?) == true) return Visibility.Collapsed;

            // The element is visible only when no hide is set, the state is neither SUCCEEDED nor
            // RUNNING, and the flag is false. For example, any other state with the flag false
            // gives Visible.
            if (state == DownloadState.SUCCEEDED || state == DownloadState.RUNNING) return Visibility.Collapsed;
            if (flag.Value == false) return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

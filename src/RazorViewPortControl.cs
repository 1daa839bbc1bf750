namespace ChartDirector {
using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;

public class RazorViewPortControl : RazorChartViewer
{
    public RazorViewPortControl(HttpContextBase context, String id) : base(context, id)
    {
    }

    internal override void preOutputImage(HtmlTextWriter output) {
        base.preOutputImage(output);

        // This div is necessary for letting the viewport control and chart viewer avoids spurious
        // events during resizing.
        output.Write("<div id='" + GetViewerId() + "_root' " +
            "style='position:relative;display:inline-block;'>");
        // The attribute is queued for the img tag that the caller renders next.
        output.AddAttribute(HtmlTextWriterAttribute.Align, "top");
    }

    internal override void postOutputImage(HtmlTextWriter output) {
        output.Write("</div>");
        base.postOutputImage(output);
    }
}
}

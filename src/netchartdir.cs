namespace ChartDirector
{
using System.Web;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using Configuration = System.Configuration.Configuration;
using ConfigurationManager = System.Configuration.ConfigurationManager;
using ConfigurationSectionGroup = System.Configuration.ConfigurationSectionGroup;
using HostingEnvironment = System.Web.Hosting.HostingEnvironment;
using TraceContext = System.Web.TraceContext;
using XmlDocument = System.Xml.XmlDocument;
using XmlNode = System.Xml.XmlNode;
using XmlReader = System.Xml.XmlReader;
using XmlReaderSettings = System.Xml.XmlReaderSettings;
using XmlTextReader = System.Xml.XmlTextReader;
using XmlTextWriter = System.Xml.XmlTextWriter;

//
//
////////////////////////////////////////////////////////////////////////////////////////////////////
//
//                          .NET Web Control
//
////////////////////////////////////////////////////////////////////////////////////////////////////
//
//
    /// <summary>
    /// <para>WebViewPortControl is an intuitive way to enable viewport interactions in a web environment.</para>
    /// </summary>
    [ToolboxBitmap(typeof(WebViewPortControl), "webviewportcontrolicon.png")]
    [Description("ChartDirector for .NET WebViewPortControl")]
    [ToolboxData("<{0}:WebViewPortControl runat=server></{0}:WebViewPortControl>")]
    public class WebViewPortControl : WebChartImage
    {
        /// <summary>
        /// Opens the wrapper div that postOutputImage closes. Both overrides must stay paired, or
        /// the page is left with an unbalanced div.
        /// </summary>
        internal override void preOutputImage(HtmlTextWriter output)
        {
            // The base output comes before the div is opened, so anything the base class writes
            // here sits outside the positioned wrapper.
            base.preOutputImage(output);

            //
            // Change the image to relative position, and wrap it in a div so that the viewport overlay will have
            // the same offset as the image.
            //
            output.Write("<div id='" + this.ClientID + "_root' style='position:relative;display:inline-block;'>");
            // Set while the wrapper is open and before the image tag is written. Top alignment
            // keeps the image flush with the top of the inline-block div, so overlay coordinates
            // measured from the div match the image.
            ImageAlign = System.Web.UI.WebControls.ImageAlign.Top;
        }

        /// <summary>
        /// Closes the div before the base output runs, mirroring the order in preOutputImage so the
        /// wrapper encloses only the image.
        /// </summary>
        internal override void postOutputImage(HtmlTextWriter output)
        {
            output.Write("</div>");

            base.postOutputImage(output);
        }

        /// <summary>
        /// It is necessary to alter the output when output in design time or non HTTT request
        /// </summary>
        internal override string getDesignTimeImage()
        {
            // This is a resource name inside the ChartDirector namespace, not a file path. If the
            // resource is renamed, this string must change with it.
            return "ChartDirector.webviewportcontrolbg.gif";
        }
    }


//
//
////////////////////////////////////////////////////////////////////////////////////////////////////
//
//                          Windows Forms Control
//
////////////////////////////////////////////////////////////////////////////////////////////////////
//
//

    /// <summary>
    /// WinSelectionEventArgs provide some extra parameters related to AdjSelection for mouse events.
    /// </summary>
    public class WinSelectionEventArgs: System.Windows.Forms.MouseEventArgs
    {
        /// <summary>
        /// The fields keep whatever value was last assigned through the public setters, so a
        /// handler can change them after the event is built.
        /// </summary>
        private bool visible;
        private double viewPortLeft;
        private double viewPortTop;
        private double viewPortWidth;
        private double viewPortHeight;

        /// <summary>
        /// Copies button, clicks, position and wheel delta from the original event, then attaches
        /// the selection state. The rectangle values are stored exactly as given, with no range or
        /// sign checks.
        /// </summary>
        internal WinSelectionEventArgs(System.Windows.Forms.MouseEventArgs e, bool visible, double viewPortLeft,
            double viewPortTop, double viewPortWidth, double viewPortHeight)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            this.visible = visible;
            this.viewPortLeft = viewPortLeft;
            this.viewPortTop = viewPortTop;
            this.viewPortWidth = viewPortWidth;
            this.viewPortHeight = viewPortHeight;
        }

        /// <summary>
        /// <para>Whether the AdjSelection is visible or not.</para>
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        /// <summary>
        /// <para>The x-coordinate of the left edge of the current AdjSelection.</para>
        /// </summary>
        public double ViewPortLeft
        {
            get
            {
                return viewPortLeft;
            }
            set
            {
                viewPortLeft = value;
            }
        }

        /// <summary>
        /// <para>The y-coordinate of the top edge of the current AdjSelection.</para>
        /// </summary>
        public double ViewPortTop
        {
            get
            {
                return viewPortTop;
            }
            set
            {
                viewPortTop = value;
            }
        }

        /// <summary>
        /// <para>The width of the current AdjSelection.</para>
        /// </summary>
        public double ViewPortWidth
        {
            get
            {
                return viewPortWidth;
            }
            set
            {
                viewPortWidth = value;
            }
        }

        /// <summary>
        /// <para>The height of the current AdjSelection.</para>
        /// </summary>
        public double ViewPortHeight
        {
            get
            {
                return viewPortHeight;
            }
            set
            {
                viewPortHeight = value;
            }
        }
    }
}

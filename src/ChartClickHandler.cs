namespace ChartDirector
{
using System;
using System.Collections;
using System.Text.RegularExpressions;

//
// Support for handling click events in image maps
//
internal class ChartClickHandler
{
    //
    // Constructor for the ChartClickHandler class. It parses the area map and convert it into
    // an internal from that wil support efficient hit testing. The internal form consist of a
    // polygon (may be a circle) in coors and a corresponding HTML attribute collection in avlists.
    //
    public ChartClickHandler(string areaMap)
    {
        lastHit = -1;
        // Create lines and initialize all the internal list to null. (The attribute collections are set to null to
        // indicate the HTML attribute collection has not been converted yet)
        lines = areaMap.Split(new char[] {'>'});
        coors = new int[lines.Length][];
        avlists = new Hashtable[lines.Length];
        for (int i = 0; i < lines.Length; ++i)
        {
            // Look for the coords attribute
            string[] s = getAttr(lines[i], "coords").Split(new char[] {','});
            // A missing coords attribute splits into one empty piece, so fewer than three values
            // means there is no hot spot.
            if (s.Length >= 3)
            {
                // Found coords. So there is a hot spot on this line.
                int[] p = new int[s.Length];
                for (int j = 0; j < s.Length; ++j)
                    p[j] = Convert.ToInt32(s[j]);
                coors[i] = p;
            }
            else
                coors[i] = null;
        }
    }

    //
    // Get the attribute collection associted with the area map entry at a given coordinate. Returns
    // null if the coordinate is not on a hot spot.
    //
    public Hashtable getHotSpot(int x, int y)
    {
        // Speed optimization: the last used hot spot may be used again.
        if ((lastHit >= 0) && inShape(coors[lastHit], x, y))
            return avlists[lastHit];

        for (int i = 0; i < coors.Length; ++i)
            // Find the first hot area with non-empty coors attribute that contains the point.
            if ((coors[i] != null) && inShape(coors[i], x, y))
            {
                // The next call tests this shape first, so where shapes overlap, this entry keeps
                // winning over earlier ones while the point stays inside it.
                lastHit = i;
                // Check and create the attribute collection from the line
                if (avlists[i] == null)
                    avlists[i] = toCollection(lines[i]);
                return avlists[i];
            }

        // No hot spot found
        lastHit = -1;
        return null;
    }

    //
    // Get the attribute collection of the first area at a given coordinate when fromStart is true,
    // or of the next area after the one last returned by this method when fromStart is false.
    // Returns null when there is no (further) area at the coordinate. Areas are tested in map
    // order, so the lastHit shortcut of getHotSpot plays no part here.
    //
    internal Hashtable getHotSpot(int x, int y, bool fromStart)
    {
        for (int i = fromStart ? 0 : nextArea; i < coors.Length; ++i)
            if ((coors[i] != null) && inShape(coors[i], x, y))
            {
                nextArea = i + 1;
                if (avlists[i] == null)
                    avlists[i] = toCollection(lines[i]);
                return avlists[i];
            }
        nextArea = coors.Length;
        return null;
    }

    // check if a (x,y)  point is inside a shape
    private bool inShape(int[] xy, int x, int y)
    {
        // Three values are centre x, centre y and radius, and the boundary counts as inside. Four
        // values are two opposite corners in either order.
        if (xy.Length == 3)
            // circle case
            return ((x - xy[0]) * (x - xy[0]) + (y - xy[1]) * (y - xy[1]) <= xy[2] * xy[2]);
        else if (xy.Length == 4)
            // Rectangle case
            return (((x >= xy[0] && x <= xy[2]) || (x >= xy[2] && x <= xy[0])) &&
                ((y >= xy[1] && y <= xy[3]) || (y >= xy[3] && y <= xy[1])));
        else
        {
            // Polygon
            int j = xy.Length - 2;
            bool oddNodes = false;
            // j starts at the last vertex, so the first edge tested closes the polygon from the
            // last point back to the first.
            for (int i = 0; i < xy.Length; i += 2)
            {
                // Ray casting: an odd number of edges crossing the horizontal line to the right of
                // the point means inside. The half-open y test counts a shared vertex only once,
                // and it ensures the divisor below is never zero.
                if (((xy[i + 1] <= y && xy[j + 1] > y) || (xy[j + 1] <= y && xy[i + 1] > y)))
                    if (x < (double)(xy[i] - xy[j]) * (y - xy[j + 1]) / (xy[i + 1] - xy[j + 1]) + xy[j])
                        oddNodes = !oddNodes;
                j = i;
            }
            return oddNodes;
        }
    }

    // Find the value of the attribute
    private string getAttr(string s, string attr)
    {
        int j = s.ToUpper().IndexOf(attr.ToUpper() + "=");
        if (j < 0)
            //not found
            return "";

        string c = s.Substring(j + attr.Length + 1, 1);
        if ((c != "\"") && (c != "'"))
        {
            // For an unquoted value, step back one so the shared offset below still lands just
            // after '=', and end the value at the next space. For example, with coords=1,2,3 found
            // at 0, the value starts at 7.
            --j;
            c = " ";
        }
        j += attr.Length + 2;
        int j2 = s.IndexOf(c, j);
        // With no closing quote or space, the value runs to the end of the string.
        return (j2 < j) ? s.Substring(j) : s.Substring(j, j2 - j);
    }

    // Convert the line into a Hashtable. Return the Hashtable.
    private Hashtable toCollection(string s)
    {
        Hashtable avlist = URLtoHashtable(getAttr(s, "href"));
        avlist["coords"] = getAttr(s, "coords");
        avlist["title"] = unEscapeHTML(getAttr(s, "title"));
        // Every other attribute of the area (such as dynamic or id) is kept too, as text.
        foreach (Match m in Regex.Matches(s, "([A-Za-z_:][-A-Za-z0-9_:.]*)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s\"'>]+))"))
        {
            string name = m.Groups[1].Value.ToLower();
            if ((name != "href") && (name != "coords") && (name != "title") && !avlist.ContainsKey(name))
                avlist[name] = unEscapeHTML(m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value);
        }
        return avlist;
    }

    // Breaks a URL string into a Hashtable containing its components.
    private Hashtable URLtoHashtable(string s)
    {
        Hashtable avlist = new Hashtable();
        string t = unEscapeHTML(s);
        // Split at the first '?' only, so any later '?' stays in the query.
        string[] t2 = t.Split(new char[] {'?'}, 2);

        // Get the path
        avlist.Add("path", t2[0]);

        if (t2.Length > 1)
        {
            // Get the query component
            string s2 = t2[1];
            foreach (string t1 in s2.Split(new char[] {'&'}))
            {
                // Get name value pair
                t2 = t1.Split("=".ToCharArray(), 2);
                string n = t2[0];
                // A name with no '=' gets an empty value.
                string v = "";
                if (t2.Length > 1)
                    v = unEscapeURL(t2[1]);

                // If the component is already in the list, make it an array by using \x1f as
                // separator.
                if (avlist.ContainsKey(n))
                    avlist[n] = avlist[n] + "\x1f" + v;
                else
                    avlist[n] = v;
            }
        }

        return avlist;
    }

    // Converts XML escape sequences in a string back to the original characters
    private string unEscapeHTML(string s)
    {
        for (int i = s.IndexOf("&#"); i >= 0; i = s.IndexOf("&#", i + 1))
        {
            // Only decimal sequences are decoded. With no ';' after the sequence, Substring throws
            // and the text is kept as is.
            int j = s.IndexOf(";", i);
            try
            {
                s = s.Substring(0, i) + Convert.ToChar(Convert.ToInt32(s.Substring(i + 2, j - i - 2))) + s.Substring(j + 1);
            }
            catch
            {
                // can not convert - ignore escape sequence
            }
        }
        return s;
    }

     // Converts URL escape sequences in a string back to the original characters
    private string unEscapeURL(string s)
    {
        for (int i = s.IndexOf("%"); (i >= 0) && (i < s.Length - 1); i = s.IndexOf("%", i + 1))
        {
            //note: outer loop make sure at least 1 character follows any "%"
            try
            {
                // Exactly two hex digits are read. If only one follows, Substring throws and the
                // '%' is left in place.
                s = s.Substring(0, i) + (char)(Convert.ToInt32(s.Substring(i + 1, 2), 16)) + s.Substring(i + 3);
            }
            catch
            {
                // can not convert - ignore escape sequence
            }
        }
        return s;
    }

    private string[] lines;
    private Hashtable[] avlists;
    private int[][] coors;
    private int lastHit;
    private int nextArea;
}

}

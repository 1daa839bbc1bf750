namespace ChartDirector
{
	using System.Web;
	using System.Web.Configuration;
	using System.Web.Mail;

	/// <summary>
	/// The line is one segment from (x1,y1) to (x2,y2). Until setPos is called, both ends sit at
	/// the origin.
	/// </summary>
	public class Line : DrawObj
	{
		int x1 = 0;
		int y1 = 0;
		int x2 = 0;
		int y2 = 0;
		int lineColor = -65535;
		int lineWidth = 1;

		// public override void setZOrder(int z) 
		// Description: Set depth of the object to draw
		// Parameters:
		// 		z - the depth.
		// Remarks: This method returns void.
		public override void setZOrder(int z)
		{
			base.setZOrder(z);
		}

		// public virtual void setPos(int x1, int y1, int x2, int y2) 
		// Description: Set line position.
		// Parameters:
		// 		x1 - the x-position of one end of the line
		// 		y1 - the y-position of one end of the line
		// 		x2 - the x-position of the other end of the line
		// 		y2 - the y-position of the other end of the line
		// Remarks: This method returns void.
		public virtual void setPos(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		//
		// Line-specific methods
		//

		// public virtual void setColor(int c) 
		// Description: Set line color
		// Parameters:
		// 		c - the color.
		// Remarks: This method returns void.
		public virtual void setColor(int c)
		{
			lineColor = c;
		}

		// public virtual void setWidth(int w) 
		// Description: Set line width
		// Parameters:
		// 		w - the width.
		// Remarks: This method returns void.
		public virtual void setWidth(int w)
		{
			// The width is not range-checked and is passed unchanged to the drawing call.
			lineWidth = w;
		}

		//
		// Internal method that draws this object.
		//
		internal override void paint(ChartDirector.DrawArea d)
		{
			// The fields are read only at paint time, so a setter called before painting still
			// takes effect, and the last call wins.
			d.line(x1, y1, x2, y2, lineColor, lineWidth);
		}
	}
}

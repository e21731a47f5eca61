using System.Windows.Media;

namespace Telranor.Forms
{
	/// <summary>
	/// A line style as the property panel lists it, with the dash pattern a container draws with.
	/// </summary>
	public class LineStyle
	{
		public enum Types { Solid, Dash, Dot, DashDot, DashDotDot, BigDash }

		public Types Type { get; private set; }

		public static LineStyle FromLineStyleType(Types type)
		{
			return new LineStyle { Type = type };
		}

		/// <summary>
		/// Dash and gap lengths in multiples of the line thickness; empty for a solid line.
		/// </summary>
		public DoubleCollection DashArray
		{
			get
			{
				switch (Type)
				{
					case Types.Dash:
						return new DoubleCollection { 3, 1 };
					case Types.Dot:
						return new DoubleCollection { 1, 1 };
					case Types.DashDot:
						return new DoubleCollection { 3, 1, 1, 1 };
					case Types.DashDotDot:
						return new DoubleCollection { 3, 1, 1, 1, 1, 1 };
					case Types.BigDash:
						return new DoubleCollection { 6, 2 };
					default:
						return new DoubleCollection();
				}
			}
		}

		public override string ToString()
		{
			switch (Type)
			{
				case Types.DashDot:
					return "Dash Dot";
				case Types.DashDotDot:
					return "Dash Dot Dot";
				case Types.BigDash:
					return "Big Dash";
				default:
					return Type.ToString();
			}
		}
	}
}

/*
 * Represents a three-part version number in which each part is limited to 0 through 999999. It
 * offers parsing, validation, display and database formatting, and a way to bump one part. The
 * range checks live in the property setters, so the constructor and Increment go through them and
 * throw ArgumentException on values out of range.
 */
using System;

namespace Talmevio.Seltetec.Common
{
    public class SeltetecVersion
    {
        #region Constants
        private const int portionSize = 6;
        private const string versionRegex = @"^(?<major>\d{1,6})\.(?<minor>\d{1,6})\.(?<revision>\d{1,6})$";
        #endregion

        #region Private Fields
        private int majorPart;
        private int minorPart;
        private int revisionPart;
        #endregion

        #region Properties
        public int Major
        {
            get { return majorPart; }
            set
            {
                // 10 to the power portionSize, minus 1, gives the upper bound 999999.
                if (value >= 0 && value <= (Math.Pow(10, portionSize) - 1))
                {
                    majorPart = value;
                }
                else
                {
                    throw new ArgumentException(
                        string.Format("The Major value must be non-negative and less than {0}.", Math.Pow(10,portionSize).ToString()));                
                }
            }
        }

        public int Minor
        {
            get { return minorPart; }
            set
            {
                if (value >= 0 && value <= (Math.Pow(10, portionSize) - 1))
                {
                    minorPart = value;
                }
                else
                {
                    throw new ArgumentException(
                        string.Format("The Minor value must be non-negative and less than {0}.", Math.Pow(10, portionSize).ToString()));
                }
            }
        }

        public int Revision
        {
            get { return revisionPart; }
            set 
            {
                if (value >= 0 && value <= (Math.Pow(10, portionSize) - 1))
                {
                    revisionPart = value;
                }
                else
                {
                    throw new ArgumentException(
                        string.Format("The Revision value must be non-negative and less than {0}.", Math.Pow(10, portionSize).ToString()));
                }
            }
        }

        #endregion

        #region Static Functions
        public static bool IsValid(string versionString)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(versionRegex);
            System.Text.RegularExpressions.Match m = re.Match(versionString);
            // Groups.Count counts the whole match as group 0 plus the three named groups, giving
            // 4. The pattern accepts exactly three dot-separated parts of one to six digits each,
            // so it is stricter than Parse.
            return (m.Success && m.Groups.Count == 4);
        }

        public static SeltetecVersion Parse(string versionString)
        {
            string[] parts = versionString.Split(new char[] { '.' });
            if (parts.Length < 3)
            {
                throw new FormatException(string.Format("'{0}' is not a valid SeltetecVersion format.", versionString));
            }
            int major = Int32.Parse(parts[0]);
            int minor = Int32.Parse(parts[1]);
            int revision = Int32.Parse(parts[2]);
            return new SeltetecVersion(major, minor, revision);
        }
        #endregion

        #region Constructors
        public SeltetecVersion()
        {
            // The default version is 0.0.1, not 0.0.0.
            this.majorPart = 0;
            this.minorPart = 0;
            this.revisionPart = 1;
        }

        public SeltetecVersion(int major, int minor, int revision)
        {
            this.Major = major;
            this.Minor = minor;
            this.Revision = revision;
        }
        #endregion

        #region Functions
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", majorPart, minorPart, revisionPart);
        }

        public string ToDbString()
        {
            // Pads each part to six digits, so 1.20.3 becomes 000001.000020.000003; the fixed
            // width makes string order agree with numeric order.
            string zeros = "".PadLeft(portionSize, '0');
            return string.Format("{0:" + zeros + "}.{1:" + zeros + "}.{2:" + zeros + "}", majorPart, minorPart, revisionPart);
        }

        /// <summary>
        /// Adds count to the chosen part through its setter, so a result outside 0 to 999999 throws
        /// and leaves that part unchanged; the parts after it are then zeroed. Incrementing
        /// Revision by 2 on 1.4.7 gives 1.4.9, and the loop below does not run.
        /// </summary>
        public void Increment(SeltetecVersionPart part, int count)
        {
            switch (part)
            {
                case SeltetecVersionPart.Major:
                    Major += count;
                    break;
                case SeltetecVersionPart.Minor:
                    Minor += count;
                    break;
                case SeltetecVersionPart.Revision:
                    Revision += count;
                    break;
            }
            SeltetecVersionPart nextpart = part;
            while (nextpart < SeltetecVersionPart.Revision)
            {
                // Sets all lesser parts to zero
                nextpart += 1;
                switch (nextpart)
                {
                    case SeltetecVersionPart.Major:
                        Major = 0;
                        break;
                    case SeltetecVersionPart.Minor:
                        Minor = 0;
                        break;
                    case SeltetecVersionPart.Revision:
                        Revision = 0;
                        break;
                }
            }
        }
        #endregion
    }
}

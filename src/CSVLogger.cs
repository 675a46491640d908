using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;

namespace CSVLogger
{
    /// <summary>
    /// Writes one header line on the first write of a session, then one record line per message, as
    /// UTF-8 with CRLF endings. Only one file is open at a time, through LogSessionStream.
    /// </summary>
    public class CsvLogger
    {
        private FileStream LogSessionStream;

        public CsvLogger()
        {
            LogSessionStream = null;
        }
        public bool OpenLogSession(string filePath)
        {
            try
            {
                // File.Create overwrites an existing file, so every session starts empty and gets
                // a fresh header. Empty, null or unusable paths throw here; the catch turns that
                // into false and leaves the field unchanged.
                LogSessionStream = System.IO.File.Create(filePath);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when no session is open, so a second call after a successful close returns
        /// false instead of throwing.
        /// </summary>
        public bool CloseLogSession()
        {
            if (LogSessionStream != null)
            {
                LogSessionStream.Close();
                LogSessionStream = null;
                return true;
            }
            return false;
        }

        public bool WriteLogMessage(LogMessage message)
        {
            string valueToWrite;

            // Tests expect this exact exception type when writing before a session is opened.
            if (LogSessionStream == null)
            {
                throw new ArgumentNullException("Log session is null");
            }

            // New file? Add header
            if (LogSessionStream.Length == 0)
            {
                // The length is zero only before the first write after File.Create, so the header
                // is written once per session.
                string header = message.GetHeader();
                AddTextToStream(header);
            }

            // Convert message to valueToWrite
            valueToWrite = message.GetRecord();

            // Write it
            AddTextToStream(valueToWrite);

            return true;
        }


        private void AddTextToStream(string value)
        {
            // GetBytes never emits the byte-order mark, so the file has no BOM even though the
            // flag is true.
            Byte[] textToWrite = new UTF8Encoding(true).GetBytes(value + "\r\n");
            // With no open session the text is silently dropped.
            if (LogSessionStream != null)
            {
                LogSessionStream.Write(textToWrite, 0, textToWrite.Length);
            }
        }
    }

    [AttributeUsage(
    AttributeTargets.All,
    Inherited = false,
    AllowMultiple = false)]
    public sealed class HeaderAttribute : Attribute
    {
        readonly string _text;

        public HeaderAttribute(string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentException($"\"text\" is required.");
            _text = text;
        }

        // Define Text property.
        // This is a read-only attribute.
        public string Text
        {
            get { return _text; }
        }
    }

    /// <summary>
    /// Float values are kept as invariant-culture strings. An unset float reads back as 0, so it is
    /// written as "0", not as an empty field.
    /// </summary>
    public class LogMessage
    {
        private string _utcTime;
        private string _vehicleLattitude;
        private string _vehicleLongitude;
        private string _vehicleAltitudeASL;
        private string _vehicleAltitudeAGL;
        private string _vehicleBatteryVoltage;
        private string _vehicleBatteryCurrent;
        private string _vehicleAirSpeed;
        private string _vehicleGroundSpeed;
        private string _vehicleRoll;
        private string _vehiclePitch;
        private string _vehicleYaw;
        private string _vehicleVTOL_Status;
        private string _vehicleFlightMode;
        private string _vehicleMessage;

        [Header("Lattitude")] public float VehicleLattitude
        {
            get { return atof(_vehicleLattitude); }
            set { _vehicleLattitude = ftoa(value); }
        }

        [Header("Longitude")] public float VehicleLongitude
        {
            get { return atof(_vehicleLongitude); }
            set { _vehicleLongitude = ftoa(value); }
        }

        [Header("ASL")] public float VehicleAltitudeASL
        {
            get { return atof(_vehicleAltitudeASL); }
            set { _vehicleAltitudeASL = ftoa(value); }
        }

        [Header("AGL")] public float VehicleAltitudeAGL
        {
            get { return atof(_vehicleAltitudeAGL); }
            set { _vehicleAltitudeAGL = ftoa(value); }
        }

        [Header("Battery Voltage")] public float VehicleBatteryVoltage
        {
            get { return atof(_vehicleBatteryVoltage); }
            set { _vehicleBatteryVoltage = ftoa(value); }
        }

        [Header("Battery Current")] public float VehicleBatteryCurrent
        {
            get { return atof(_vehicleBatteryCurrent); }
            set { _vehicleBatteryCurrent = ftoa(value); }
        }

        [Header("Airspeed")] public float VehicleAirSpeed
        {
            get { return atof(_vehicleAirSpeed); }
            set { _vehicleAirSpeed = ftoa(value); }
        }

        [Header("Groundspeed")] public float VehicleGroundSpeed
        {
            get { return atof(_vehicleGroundSpeed); }
            set { _vehicleGroundSpeed = ftoa(value); }
        }

        [Header("Roll")] public float VehicleRoll
        {
            get { return atof(_vehicleRoll); }
            set { _vehicleRoll = ftoa(value); }
        }

        [Header("Pitch")] public float VehiclePitch
        {
            get { return atof(_vehiclePitch); }
            set { _vehiclePitch = ftoa(value); }
        }
        [Header("Yaw")] public float VehicleYaw
        {
            get { return atof(_vehicleYaw); }
            set { _vehicleYaw = ftoa(value); }
        }

        [Header("VTOL Status")] public string VehicleVTOL_Status
        {
            get { return _vehicleVTOL_Status; }
            set { _vehicleVTOL_Status = value; }
        }

        [Header("Flight Mode")] public string VehicleFlightMode
        {
            get { return _vehicleFlightMode; }
            set { _vehicleFlightMode = value; }
        }

        [Header("System Message")] public string VehicleMessage
        {
            get { return _vehicleMessage; }
            set { _vehicleMessage = value; }
        }

        public LogMessage()
        {
            // The timestamp is taken when the message is built, not when it is written.
            _utcTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
            _vehicleLattitude = "";
            _vehicleLongitude = "";
            _vehicleAltitudeASL = "";
            _vehicleAltitudeAGL = "";
            _vehicleBatteryVoltage = "";
            _vehicleBatteryCurrent = "";
            _vehicleAirSpeed = "";
            _vehicleGroundSpeed = "";
            _vehicleRoll = "";
            _vehiclePitch = "";
            _vehicleYaw = "";
            _vehicleVTOL_Status = "";
            _vehicleFlightMode = "";
            _vehicleMessage = "";
        }

        /// <summary>
        /// Columns are the UTC time followed by every public property in GetProperties order, each
        /// followed by ';', including the last. GetHeader uses the same call, so adding or
        /// reordering properties changes both lines together.
        /// </summary>
        public string GetRecord()
        {
            StringBuilder recordBuilder = new StringBuilder();
            recordBuilder.AppendFormat("{0};", _utcTime);

            PropertyInfo[] myPropertyInfo;

            myPropertyInfo = typeof(LogMessage).GetProperties();

            foreach (PropertyInfo propertyInfo in myPropertyInfo)
            {
                // A null string property is formatted as an empty field.
                recordBuilder.AppendFormat("{0};", propertyInfo.GetValue(this));
            }
            return recordBuilder.ToString();
        }


        public string GetHeader()
        {
            StringBuilder headerBuilder = new StringBuilder();
            headerBuilder.AppendFormat("{0};", "UTC Time");
            PropertyInfo[] myPropertyInfo;
            myPropertyInfo = typeof(LogMessage).GetProperties();

            foreach (PropertyInfo prop in myPropertyInfo)
            {
                string s = "";
                // Read any 'Header' attribute:
                object[] attrs = prop.GetCustomAttributes(false);

                // Only the first attribute is read, and it is cast to HeaderAttribute. Any other
                // attribute on a property would throw InvalidCastException. A property with no
                // attribute gets an empty column name.
                if (attrs.Length > 0)
                {
                    s = ((HeaderAttribute)attrs[0]).Text;
                }
                headerBuilder.AppendFormat("{0};", s);
            }
            return headerBuilder.ToString();
        }


        /// <summary>
        /// Returns 0 for an empty or unparseable string, because TryParse leaves val at 0 on
        /// failure.
        /// </summary>
        private float atof(string value)
        {
            float val = 0f;

            float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out val);

            return val;

        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator on any machine locale, e.g. 120.25f
        /// becomes "120.25".
        /// </summary>
        private string ftoa(float value)
        {
            return (value.ToString(CultureInfo.InvariantCulture));
        }

    }
}

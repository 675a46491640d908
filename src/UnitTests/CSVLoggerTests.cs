using Microsoft.VisualStudio.TestTools.UnitTesting;
using CSVLogger;
using System.IO;
using System;
using System.Reflection;

namespace UnitTests
{
    [TestClass]
    public class CSVLoggerTests
    {

        [TestMethod]
        public void OpenLogSession_emptyPath()
        {
            CsvLogger logger = new CsvLogger();
            // Bad paths must give false, not an exception.
            Assert.IsTrue(!logger.OpenLogSession(""));
        }

        [TestMethod]
        public void OpenLogSession_nullPath()
        {
            CsvLogger logger = new CsvLogger();
            Assert.IsTrue(!logger.OpenLogSession(null));
        }

        [TestMethod]
        public void OpenLogSession_invalidPath1()
        {
            CsvLogger logger = new CsvLogger();
            Assert.IsTrue(!logger.OpenLogSession("X:/Blah/"));
        }

        [TestMethod]
        public void OpenLogSession_invalidPath2()
        {
            CsvLogger logger = new CsvLogger();
            Assert.IsTrue(!logger.OpenLogSession("???/"));
        }

        [TestMethod]
        public void CloseLogSession_Null_1()
        {
            CsvLogger logger = new CsvLogger();
            Assert.IsTrue(!logger.CloseLogSession());
        }

        [TestMethod]
        public void CloseLogSession_Null_2()
        {
            CsvLogger logger = new CsvLogger();
            // The failed open leaves no session, so closing reports false.
            logger.OpenLogSession("");
            Assert.IsTrue(!logger.CloseLogSession());
        }



        [TestMethod]
        public void LogMessage_Constructor_1()
        {
            LogMessage message = new LogMessage();

            string header = message.GetHeader();
            string record = message.GetRecord();

            Assert.IsTrue(!string.IsNullOrEmpty(header));
            Assert.IsTrue(!string.IsNullOrEmpty(record));
        }

        [TestMethod]
        public void LogMessage_Constructor_2()
        {
            LogMessage message = new LogMessage();

            string record = message.GetRecord();
            // Drops the UTC time field up to and including the first ';'.
            string recordStart = record.Substring(record.IndexOf(';') + 1);

            // Build delimited string which describes properties and types
            PropertyInfo[] myPropertyInfo;
            myPropertyInfo = typeof(LogMessage).GetProperties();
            string recordProtoType = "";
            // Expected record for a fresh message: empty string fields and "0" for floats. A
            // property of any other type adds nothing here and would make the comparison fail.
            foreach (PropertyInfo prop in myPropertyInfo)
            {
                Type retType = prop.PropertyType;
                if (retType == typeof(String))
                {
                    recordProtoType += ";";
                }
                else if (retType == typeof(float))
                {
                    recordProtoType += "0;";
                }
            }


            Assert.IsTrue(recordStart.Equals(recordProtoType));
        }
        [TestMethod]
        public void LogMessageFormatTest_1()
        {
            LogMessage message = new LogMessage();
            // The value goes through an invariant string and must come back as exactly the same
            // float.
            message.VehicleLattitude = 0.0123f;
            Assert.IsTrue(message.VehicleLattitude == 0.0123f);
        }

        [TestMethod]
        public void LogMessageFormatTest_2()
        {
            LogMessage message = new LogMessage();

            message.VehicleLattitude = 0.0123f;

            Assert.IsTrue(message.VehicleLattitude == 0.0123f);
        }


        [TestMethod]
        public void StreamWriteTest_1()
        {
            CsvLogger logger = new CsvLogger();
            LogMessage message = new LogMessage();

            // The relative path resolves against the test runner's working directory.
            logger.OpenLogSession("bla.csv");
            logger.WriteLogMessage(message);

            Assert.IsTrue(File.Exists("bla.csv"));

            Assert.IsTrue(logger.CloseLogSession());

            if (File.Exists("bla.csv"))
            {
                File.Delete("bla.csv");
            }
        }
        [TestMethod]
        [ExpectedException(typeof(ArgumentNullException))]

        public void StreamWriteTest_2()
        {
            CsvLogger logger = new CsvLogger();
            LogMessage message = new LogMessage();

            logger.WriteLogMessage(message);
        }

        [TestMethod]
        public void StreamWriteTest_HeaderOnceThenRecords()
        {
            CsvLogger logger = new CsvLogger();
            LogMessage first = new LogMessage();
            LogMessage second = new LogMessage();

            first.VehicleLattitude = 52.5f;
            first.VehicleFlightMode = "HOVER";
            second.VehicleAltitudeASL = 120.25f;
            second.VehicleMessage = "Landing";

            Assert.IsTrue(logger.OpenLogSession("lines.csv"));
            logger.WriteLogMessage(first);
            logger.WriteLogMessage(second);
            Assert.IsTrue(logger.CloseLogSession());

            // RemoveEmptyEntries drops the empty piece after the final CRLF, so 3 means one header
            // and two records. The second write sees a non-empty stream and adds no header.
            string[] lines = File.ReadAllText("lines.csv").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            File.Delete("lines.csv");

            Assert.AreEqual(3, lines.Length);
            // This literal depends on GetProperties returning the properties in declaration order.
            Assert.AreEqual("UTC Time;Lattitude;Longitude;ASL;AGL;Battery Voltage;Battery Current;Airspeed;Groundspeed;Roll;Pitch;Yaw;VTOL Status;Flight Mode;System Message;", lines[0]);
            // GetRecord is stable after writing because the timestamp was fixed when the message
            // was constructed.
            Assert.AreEqual(first.GetRecord(), lines[1]);
            Assert.AreEqual(second.GetRecord(), lines[2]);
        }

        [TestMethod]
        public void StreamWriteTest_3()
        {
            CsvLogger logger = new CsvLogger();

            // Closing without opening must not throw.
            logger.CloseLogSession();
        }
    }
}

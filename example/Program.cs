/*
 * Runs a command-line demo that writes two sample flight records to the CSV log file named by its
 * one argument, then prints that file. A session is opened on a CsvLogger, each LogMessage is
 * written in order, and the session is closed before the file is read back. Returns 1 on a wrong
 * argument count or an unopenable file, otherwise 0.
 */
using System;
using System.IO;

namespace CSVLogger
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // Zero arguments and two or more arguments both print the usage text and return 1.
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: dotnet run --project example -- <log file>");
                return 1;
            }

            CsvLogger logger = new CsvLogger();
            if (!logger.OpenLogSession(args[0]))
            {
                Console.WriteLine($"Can't open log file \"{args[0]}\"");
                return 1;
            }

            LogMessage takeOff = new LogMessage();
            takeOff.VehicleLattitude = 52.3702f;
            takeOff.VehicleLongitude = 4.8952f;
            takeOff.VehicleAltitudeASL = 12.5f;
            takeOff.VehicleAltitudeAGL = 0.5f;
            takeOff.VehicleBatteryVoltage = 25.2f;
            takeOff.VehicleBatteryCurrent = 31.4f;
            takeOff.VehicleVTOL_Status = "MC";
            takeOff.VehicleFlightMode = "TAKEOFF";
            takeOff.VehicleMessage = "Armed";
            logger.WriteLogMessage(takeOff);

            // Unlike takeOff, this record also assigns airspeed, ground speed, roll, pitch and
            // yaw.
            LogMessage cruise = new LogMessage();
            cruise.VehicleLattitude = 52.3761f;
            cruise.VehicleLongitude = 4.9011f;
            cruise.VehicleAltitudeASL = 132.5f;
            cruise.VehicleAltitudeAGL = 120f;
            cruise.VehicleBatteryVoltage = 24.1f;
            cruise.VehicleBatteryCurrent = 12.8f;
            cruise.VehicleAirSpeed = 18.5f;
            cruise.VehicleGroundSpeed = 17.2f;
            cruise.VehicleRoll = -2.5f;
            cruise.VehiclePitch = 3.1f;
            cruise.VehicleYaw = 74f;
            cruise.VehicleVTOL_Status = "FW";
            cruise.VehicleFlightMode = "MISSION";
            cruise.VehicleMessage = "Transition complete";
            logger.WriteLogMessage(cruise);

            logger.CloseLogSession();

            Console.Write(File.ReadAllText(args[0]));
            return 0;
        }
    }
}

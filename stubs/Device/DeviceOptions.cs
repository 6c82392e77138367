// The stand-in for the phone's renderer and touch screen: the options it is started with.
using System;

namespace TalveVio.Device
{
    /// <summary>
    /// --api URL (the app's endpoint settings), --data DIR (the app's data folder) and --link URI
    /// (the intent data the activity starts with).
    /// </summary>
    internal sealed class DeviceOptions
    {
        public const string Usage = "usage: Device [--api URL] [--data DIR] [--link URI]";

        public string Api { get; private set; }

        public string DataFolder { get; private set; }

        public string Link { get; private set; }

        public static DeviceOptions Parse(string[] args)
        {
            var options = new DeviceOptions();
            for (var i = 0; i < args.Length; i++)
            {
                var name = args[i];
                if (name != "--api" && name != "--data" && name != "--link")
                {
                    throw new ArgumentException($"Unknown option {name}. {Usage}");
                }
                if (i + 1 >= args.Length)
                {
                    throw new ArgumentException($"{name} needs a value. {Usage}");
                }
                var value = args[++i];
                switch (name)
                {
                    case "--api":
                        options.Api = value;
                        break;
                    case "--data":
                        options.DataFolder = value;
                        break;
                    default:
                        options.Link = value;
                        break;
                }
            }
            return options;
        }
    }
}

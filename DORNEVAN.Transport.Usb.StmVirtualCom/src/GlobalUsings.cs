global using DORNEVAN.Transport;
global using Microsoft.Extensions.Logging;
global using System;
global using System.Threading;
global using System.Threading.Tasks;
global using PHY_IFACE = Author.GlobalConf.PHY_IFACE_TYPE;
global using DEVICE = Author.GlobalConf.DEVICE_TYPE;

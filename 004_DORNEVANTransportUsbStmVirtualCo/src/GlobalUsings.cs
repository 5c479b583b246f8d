global using DORNEVAN.Transport;
global using Microsoft.Extensions.Logging;
global using System;
global using System.Threading;
global using System.Threading.Tasks;

global using JetBrains.Annotations;
global using GlobalConf = Author.GlobalConf;
global using DORNEVAN.Common.Threading;
global using AppBase = DORNEVAN.I18N.AppBase;
global using DORNEVAN.Common;
global using AlgorithmID = Author.GlobalConf.KEY_HACK_TYPE;

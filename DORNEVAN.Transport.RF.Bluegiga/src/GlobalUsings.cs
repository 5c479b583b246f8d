global using PHY_IFACE = Author.GlobalConf.PHY_IFACE_TYPE;
global using DEVICE = Author.GlobalConf.DEVICE_TYPE;

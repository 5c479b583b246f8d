global using GlobalConf = Author.GlobalConf;

namespace Author.GlobalConf
{
    //Тип BLE устройства
    public enum DEVICE_TYPE : short
    {
        /// <summary>
        /// DEVICE_IGLA has the value 0, so an unset DEVICE_TYPE reads as this device, not as
        /// unknown.
        /// </summary>
        DEVICE_IGLA = 0x00000000,    //Телефон
        DEVICE_TAG = 0x00000001,    //Брелок
        DEVICE_BR02 = 0x00000002,    // BR02
        DEVICE_RAPTOR = 0x00000003,    // Raptor revB
        DEVICE_KEYLESS = 0x00000004,    // Keyless (реле для телефонов)
        DEVICE_PELVITIX = 0x00000005,    // Keyless KLU (замок зажигания)
        DEVICE_CSDI = 0x00000006,    // CSDi (модуль защиты от угона)
        DEVICE_COMFORT = 0x00000007,    //  CKM
        DEVICE_KLB2 = 0x00000008,    // Keyless revC (брелок автозапуска)
        DEVICE_IGLA_PRO1 = 0x00000009,    // Телефон с защищенной прошивкой
        DEVICE_IGLA_PRO2 = 0x0000000A,    // Телефон с защищенной прошивкой + кнопка
        DEVICE_KLB_PRO1 = 0x0000000B,    // Брелок автозапуска с защищенной прошивкой
        DEVICE_KLB_PRO2 = 0x0000000C,    // Брелок автозапуска с защищенной прошивкой + кнопка
        DEVICE_IGLA2 = 0x0000000D,    // Телефон с cs (ble+rf)
        DEVICE_RAPTOR2 = 0x0000000E,    // Брелок с cs (ble+rf+автозапуск)
        DEVICE_AUTOSTART1 = 0x0000000F,    // Автозапуск с cs (ble + автозапуск)
        DEVICE_AUTOSTART2 = 0x00000010,    // Автозапуск с cs (ble + автозапуск)+ 9н в комплекте с брелком
        DEVICE_IGLA1_L = 0x00000011,    // Индивидуальный проект 1
        DEVICE_IGLA2_L = 0x00000012,    // Индивидуальный проект 2
        DEVICE_RAPTOR1_L = 0x00000013,    // Индивидуальный проект 3
        DEVICE_RAPTOR2_L = 0x00000014,    // Индивидуальный проект 4
        DEVICE_KLB1_L = 0x00000015,    // Индивидуальный проект 5
        DEVICE_KLB2_L = 0x00000016,    // Индивидуальный проект 6
        DEVICE_IGLA1_SL = 0x00000017,    // Телефон со спутником
        DEVICE_IGLA2_SL = 0x00000018,    // Телефон с cs (ble+rf) со спутником
        DEVICE_RAPTOR1_SL = 0x00000019,    // Брелок со спутником
        DEVICE_RAPTOR2_SL = 0x0000001A,    // Брелок с cs (ble+rf+автозапуск) со спутником
        DEVICE_KLB1_SL = 0x0000001B,    // Автозапуск со спутником
        DEVICE_KLB2_SL = 0x0000001C,    // Автозапуск с cs (ble + автозапуск)+ 9н в комплекте с брелком со спутником
        DEVICE_IGLA1_300 = 0x0000001D,    // Телефон со встроенной сиреной
        DEVICE_IGLA2_300 = 0x0000001E,    // Телефон с cs (ble+rf) со встроенной сиреной
        DEVICE_COMFORT2 = 0x0000001F,    //  CKM revB
        DEVICE_COMFORT2_PRO = 0x00000020,    //  CKM revB(PRO)
        DEVICE_IGLA2_SLAVE = 0x00000021,    //  Телефон slave cs (ble+rf)
        DEVICE_IGLA1_100 = 0x00000022, //Телефон с встроенной сиреной PRO
        DEVICE_RAPTOR1_100 = 0x00000023, //Брелок с встроенной сиреной
        DEVICE_PELVITIX2 = 0x00000024, // Квант2
        DEVICE_IGLA2_100 = 0x00000025,    // Телефон с cs (ble+rf) со встроенной сиреной
        DEVICE_RAPTOR2_100 = 0x00000026,    // Брелок с cs (ble+rf+автозапуск) со встроенной сиреной
        DEVICE_SMARTGATE_HOME = 0x00000027,    // SmartGate GH
        DEVICE_SMARTGATE_AUTO = 0x00000028,    // SmartGate GA
        DEVICE_IGLA1_SLVR = 0x00000029,    // Телефон Mini с ручным ключом 
        DEVICE_IGLA_X = 0x0000002A,    // Игла X
        DEVICE_IGLA_XA = 0x0000002B,    // Игла XA
        DEVICE_IGLA2_U = 0x0000002C, //Телефон с Кнопкой - обманкой
        DEVICE_MZK_CONTOUR = 0x0000002D,    //МЗК Контур
        DEVICE_IGLA2_ALARM = 0x0000002E,    // Телефон с cs (ble+rf) с функцией датчика вибрации
        DEVICE_IGLA1_SLVR_PRO = 0x0000002F, //Телефон Mini с ручным ключом в соостветствии с ГОСТ 58113.9-2018
        DEVICE_IGLA1_100_PRO = 0x00000030, // Телефон с встроенной сиреной в в соостветствии с ГОСТ 58113.9-2018
        DEVICE_IGLA_C = 0x00000031, // Игла C
        DEVICE_IGLA_C_PRO = 0x00000032, //Игла C Pro
        DEVICE_IGLA2_SLVR = 0x00000033, // Игла mini
        DEVICE_IGLA2_SLVR_PRO = 0x00000034, // Игла mini Pro
        DEVICE_ZOND = 0x00000035, // Зонд
        DEVICE_IGLA_M = 0x00000036, // Игла M
        DEVICE_IGLA_M_PRO = 0x00000037, // Игла M Pro
        DEVICE_BLE_SIREN = 0x00000038, // BLE Сирена
        DEVICE_TS100 = 0x00000039, //  TS100 плата телефона с возможностью установки сиреын
        DEVICE_IGLA2_C = 0x0000003A, //телефон клиента
        /// <summary>
        /// Always one past the last type (0x3B = 59). Add new types just above this entry and raise
        /// it by one.
        /// </summary>
        DEVICE_CNT = 0x0000003B,
    }
}

namespace TRACE1110Utils
{
    /// <summary>The electronic pressure control module a gas line is connected to.</summary>
    public enum EPCNumber
    {
        EPCNotInstalled = 0, EpcNone = 0, None = 0,
        EPC1 = 1, EPC2 = 2, EPC3 = 3, EPC4 = 4, EPC5 = 5,
        EPC6 = 6, EPC7 = 7, EPC8 = 8, EPC9 = 9, EPC10 = 10,
    }
    /// <summary>
    /// Auxiliary heaters (the driver's codes, CmHelpers.AuxTypeEnum): Aux1 heats for other
    /// methods, ECD1 to ECD4 heat the block of the detector whose number ends their name.
    /// None is zero: the configuration dialog takes a zero heater type as an unused heater.
    /// </summary>
    public enum AuxHeater
    {
        Unknown = -2,
        None = 0,
        Aux1 = 21,
        ECD1 = 22,
        ECD2 = 23,
        ECD3 = 24,
        ECD4 = 25,
    }

    /// <summary>
    /// What the configuration dialog asks the driver. Each question has the dialog's name and
    /// the driver's name, with one value.
    /// </summary>
    public enum SendReceiveRequestType
    {
        Unknown = 0,
        GetConfig = 1, GetActiveConfiguration = 1,
        PushConfig = 2, SendConfigurationToGc = 2,
        DemoFiles = 3, GetDemoFiles = 3,
        ComPorts = 4, ListComPorts = 4,
    }
}

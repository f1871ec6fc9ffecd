// A namespace HermesGC.6.cs names in a using directive but takes no type from.
namespace Brimerel.GCMS.Hermes.Inst.Protocol.Parsers { }

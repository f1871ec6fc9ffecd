using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    [DataContract]
    public class Limits
    {
        public Limits(double lowerLimit, double upperLimit)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;   
        }

        [DataMember]
        public double LowerLimit { get; set; }

        [DataMember]
        public double UpperLimit { get; set; }
        
    }
}

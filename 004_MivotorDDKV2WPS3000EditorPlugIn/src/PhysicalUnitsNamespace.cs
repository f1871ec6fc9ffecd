// GeneralPage.cs and UserDefinedProgramPage.cs import this namespace without using a type of it;
// the conversions live in Mivotor.Common.PhysicalUnits.
namespace Mivotor.PhysicalUnits
{
}

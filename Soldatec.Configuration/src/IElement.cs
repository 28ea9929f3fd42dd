/*
 * Gives each element the key ElementCollection uses to store it.
 */
using System.Configuration;

namespace Soldatec.Configuration
{
	public interface IElement
	{
		string Name { get; }
	}
}

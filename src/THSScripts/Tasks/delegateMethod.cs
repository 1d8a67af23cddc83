/*
 * Declares an internal delegate type for parameterless methods that return nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Oblefen.Tasks
{
	internal delegate void delegateMethod ();
}

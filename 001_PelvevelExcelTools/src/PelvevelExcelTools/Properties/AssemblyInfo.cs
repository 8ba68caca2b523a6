using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PelvevelTests")]

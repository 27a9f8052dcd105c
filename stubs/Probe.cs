namespace Microsoft.Practices.CompositeUI { internal class Probe { } }

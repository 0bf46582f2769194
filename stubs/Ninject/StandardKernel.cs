// Stand-in for Ninject, which NuGet does not serve here: the kernel calls this project makes (bind, get).
using System;
using System.Collections.Generic;

namespace Ninject
{
	public class StandardKernel
	{
		private readonly Dictionary<Type, object> _bindings = new Dictionary<Type, object>();

		public Binding<T> Bind<T>() => new Binding<T>(this);

		public T Get<T>() => (T)_bindings[typeof(T)];

		public class Binding<T>
		{
			private readonly StandardKernel _kernel;

			public Binding(StandardKernel kernel)
			{
				_kernel = kernel;
			}

			public void ToConstant(T value) => _kernel._bindings[typeof(T)] = value;
		}
	}
}

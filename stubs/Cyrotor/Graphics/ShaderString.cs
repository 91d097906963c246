// Stand-in for the graphics layer's shader property name with its cached identifier.
namespace Cyrotor.Graphics
{
	public class ShaderString
	{
		private static int nextId = 1;

		private static readonly System.Collections.Generic.Dictionary<string, int> ids = new System.Collections.Generic.Dictionary<string, int>();

		public ShaderString(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }

		public int Id { get; private set; }

		public int MaterialId
		{
			get
			{
				return this.Id;
			}
		}

		public static implicit operator ShaderString(string name)
		{
			return new ShaderString(name);
		}

		public static implicit operator int(ShaderString shaderString)
		{
			return shaderString != null ? shaderString.Id : 0;
		}

		public static int ToId(string name)
		{
			if (name == null)
			{
				return 0;
			}
			int id;
			lock (ShaderString.ids)
			{
				if (!ShaderString.ids.TryGetValue(name, out id))
				{
					id = ShaderString.nextId++;
					ShaderString.ids.Add(name, id);
				}
			}
			return id;
		}

		public void Load()
		{
			this.Id = ShaderString.ToId(this.Name);
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}

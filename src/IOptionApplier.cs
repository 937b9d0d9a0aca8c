public interface IOptionApplier
{
	void ApplyOption(string name, object value);
}

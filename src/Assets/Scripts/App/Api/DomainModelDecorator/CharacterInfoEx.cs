/*
 * Extension that wraps a CharacterInfo in a new CharacterInfoDecorator on each call.
 */
namespace App.Api.DomainModelDecorator
{
	public static class CharacterInfoEx {
		public static CharacterInfoDecorator Decorate(this DomainModel.CharacterInfo CharacterInfo)
		{
			return new CharacterInfoDecorator(CharacterInfo);
		}
	}
}

// Which team resource a conversion takes from and which it gives to.
public enum SimConvertType
{
	None,
	EnergyToSpecial,
	SpecialToEneregy,
	EnergyToEnergy,
	SpecialToSpecial,
	CurrentEnergyToSpecial,
	CurrentSpecialToEneregy,
}

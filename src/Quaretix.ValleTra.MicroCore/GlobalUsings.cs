// The orders code names the result states ReturnStates; they are the RESULT_STATE codes (MCCommon.cs).
global using ReturnStates = Quaretix.ValleTra.MicroCore.RESULT_STATE;

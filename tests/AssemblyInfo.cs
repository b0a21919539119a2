// The game keeps static state (players, the engine's scene, Photon's room): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Stand-in for the platform's servers, which can't be had here: the auth service (login), the
// cashier service (jackpots and agent contributions) and the game's socket.io server (rounds).
// Answers are computed from the data files beside it and the request. Port: PORT (8085), on
// 127.0.0.1; rounds: the file named by ROUNDS (rounds.json beside it).
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const { Server } = require('socket.io');

const read = file => JSON.parse(fs.readFileSync(path.resolve(__dirname, file), 'utf8'));
const users = read('users.json');
const agents = read('agents.json');
const game = read(process.env.ROUNDS ? path.resolve(process.env.ROUNDS) : 'rounds.json');
// The payload key is the game's own, read from src/Crypto.cs.
const key = Buffer.from(fs.readFileSync(path.join(__dirname, '../../src/Crypto.cs'), 'utf8').match(/Key = "([^"]+)"/)[1]);

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

function agent(id, res) {
  if (!agents[id]) send(res, 404, { message: `Unknown agent ${id}` });
  return agents[id];
}

const token = days => ({ token: crypto.randomBytes(24).toString('hex'), expires: new Date(Date.now() + days * 864e5).toISOString() });

const routes = {
  '/v1/auth/login': (form, res) => {
    if (!form.username || !form.password) return send(res, 400, { message: 'Username and password are required' });
    const user = users.find(u => u.username === form.username);
    if (!user || user.password !== form.password) return send(res, 401, { message: 'Incorrect username or password' });
    const { password, ...profile } = user;
    send(res, 200, { user: { ...profile, lastlogin: new Date().toISOString() }, tokens: { access: token(1), refresh: token(30) } });
  },
  '/cashier/v1/game/jackpot': (form, res) => {
    const a = agent(form.agentId, res);
    if (a) send(res, 200, a.jackpots.filter(j => j.gameType === form.gameType).map(j => ({ ...j, agentId: form.agentId })));
  },
  '/cashier/v1/game/jackpot/agentContribution': (body, res) => {
    const a = agent(body.deviceId, res);
    if (a) send(res, 200, Object.entries(a.contributions).map(([type, amount]) => ({
      jackpotContributions: amount, active: true, _id: `${body.deviceId}-${type}`, jackpotType: type,
      deviceId: body.deviceId, gameType: body.gameType, createdAt: a.since, updatedAt: new Date().toISOString(), __v: 0,
    })));
  },
};

const server = http.createServer((req, res) => {
  let body = '';
  req.on('data', chunk => body += chunk).on('end', () => {
    const route = routes[req.url.split('?')[0]];
    if (req.method !== 'POST' || !route) return send(res, 404, { message: 'Not found' });
    let fields;
    try {
      fields = (req.headers['content-type'] || '').includes('json') ? JSON.parse(body) : Object.fromEntries(new URLSearchParams(body));
    } catch {
      return send(res, 400, { message: 'Malformed body' });
    }
    route(fields, res);
  });
});

const io = new Server(server);
io.on('connection', socket => socket.on('join', agentId => {
  socket.data.agentId = agentId;
  socket.join('players');
}));

function encrypt(data) {
  const iv = crypto.randomBytes(16);
  const cipher = crypto.createCipheriv('aes-256-cbc', key, iv);
  return Buffer.concat([iv, cipher.update(JSON.stringify(data), 'utf8'), cipher.final()]).toString('base64');
}

const pastOdds = [], roundIds = [];
const sleep = ms => new Promise(resolve => setTimeout(resolve, ms));

function update(round, fields) {
  io.to('players').emit('crash', encrypt({
    timerCountdown: 0, timerCountdownValue: game.countdown, canPlaceBet: false, currentOdds: 1, generatedOdds: round.crash,
    roundWaitTime: 0, roundWaitTimeValue: game.wait, roundBets: round.bets, pastOdds: pastOdds.slice(0, 10),
    roundId: round.id, referenceId: round.referenceId, roundIds, rtp: game.rtp, connectedUsers: io.engine.clientsCount, ...fields,
  }));
}

// Each round: betting with a countdown a second at a time, flying with the odds rising every tick
// until the crash point, then crashed with the wait counting down; the rounds of the file repeat.
async function run() {
  for (let n = 0; ; n++) {
    const plan = game.rounds[n % game.rounds.length];
    const id = String(Date.now());
    const round = { id, crash: plan.crash, referenceId: crypto.randomBytes(10).toString('hex').toUpperCase(), bets: plan.bets.map(b => ({ ...b, roundId: id })) };
    roundIds.unshift(id);
    roundIds.length = Math.min(roundIds.length, 10);
    for (let t = game.countdown; t >= 0; t--) {
      update(round, { gameState: 0, canPlaceBet: true, timerCountdown: t });
      await sleep(1000);
    }
    const start = Date.now();
    for (let odds = 1; odds < plan.crash; odds = +Math.exp(game.growth * (Date.now() - start) / 1000).toFixed(2)) {
      update(round, { gameState: 1, currentOdds: odds });
      await sleep(game.tick);
    }
    pastOdds.unshift(plan.crash);
    pastOdds.length = Math.min(pastOdds.length, 10);
    if (plan.drop) io.to('players').emit('drop-jackpot', plan.drop);
    for (let t = game.wait; t >= 0; t--) {
      update(round, { gameState: 2, currentOdds: plan.crash, roundWaitTime: t });
      await sleep(1000);
    }
  }
}

server.listen(+process.env.PORT || 8085, '127.0.0.1', run);

export const clients = [
  { subdomain: "alfa", ip: "localhost", port: "5432", user: "postgres", password: "postgres" },
  { subdomain: "transporte", ip: "127.0.0.1", port: "5432", user: "postgres", password: "postgres" }
];
